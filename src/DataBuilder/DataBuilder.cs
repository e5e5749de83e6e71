/*
 * Reads and writes a fixed tree of five Data types in the protocol buffers wire format by
 * overriding the hooks of protobuf-net's TypeModel. The base class gets an integer key for a type
 * from GetKeyImpl and then passes that key to Serialize or Deserialize, which switch on it to
 * reach a typed Write or Read overload. A Root holds an optional GameData and PackData, a PackData
 * holds a list of LevelData, and each LevelData holds a list of TileData. Write and Read therefore
 * recurse down this tree, framing each nested message with StartSubItem and EndSubItem.
 */
#pragma warning disable CS1591, CS0612, CS3021, IDE1006
using global::System;
namespace DataBuilder
{

	public sealed class DataBuilder : global::ProtoBuf.Meta.TypeModel
	{
		/// <summary>
		/// The key is the type's position in knownTypes, so LevelData gives 1. Array.IndexOf
		/// returns -1 for any type not listed, and that includes subclasses of the listed types.
		/// </summary>
		protected override int GetKeyImpl(System.Type type)
		{
			return global::System.Array.IndexOf(knownTypes, type);
		}

		/// <summary>
		/// The order of this array defines the keys. Inserting an entry anywhere but the end shifts
		/// every later key, and the case numbers in Serialize and Deserialize would then have to be
		/// renumbered to match.
		/// </summary>
		private static readonly global::System.Type[] knownTypes = new global::System.Type[] {
				typeof(global::Data.GameData),
				typeof(global::Data.LevelData),
				typeof(global::Data.PackData),
				typeof(global::Data.Root),
				typeof(global::Data.TileData)
		};

		/// <summary>
		/// A key with no matching case writes nothing and raises no error.
		/// </summary>
		protected override void Serialize(int key, object value, global::ProtoBuf.ProtoWriter writer) {
			switch (key)
			{
			case 0: Write((global::Data.GameData)value, writer); break;
			case 1: Write((global::Data.LevelData)value, writer); break;
			case 2: Write((global::Data.PackData)value, writer); break;
			case 3: Write((global::Data.Root)value, writer); break;
			case 4: Write((global::Data.TileData)value, writer); break;
			}
		}

		/// <summary>
		/// The value passed in is either an existing instance to merge the stream into or null. A
		/// key with no matching case returns null.
		/// </summary>
		protected override object Deserialize(int key, object value, global::ProtoBuf.ProtoReader source) {
			switch (key)
			{
			case 0: return Read((global::Data.GameData)value, source);
			case 1: return Read((global::Data.LevelData)value, source);
			case 2: return Read((global::Data.PackData)value, source);
			case 3: return Read((global::Data.Root)value, source);
			case 4: return Read((global::Data.TileData)value, source);
			default: return null;
			}
		}

		/// <summary>
		/// The exact-type check throws for any subclass instance instead of writing it as the base
		/// type. A null key is omitted entirely, so a reader leaves key at whatever the instance
		/// already held.
		/// </summary>
		private static void Write(global::Data.GameData obj, global::ProtoBuf.ProtoWriter dest) {
			if (obj.GetType()!=typeof(global::Data.GameData)) global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::Data.GameData), obj.GetType());
			string s0 = obj.key;
			if(s0!=null) {
				global::ProtoBuf.ProtoWriter.WriteFieldHeader(100, global::ProtoBuf.WireType.String, dest);
				global::ProtoBuf.ProtoWriter.WriteString(s0, dest);
			}
		}
		/// <summary>
		/// Fields are read until ReadFieldHeader returns 0 or less, which marks the end of this
		/// message. The instance is created on the first field and registered with NoteObject. If
		/// no field arrives, the check after the loop creates it anyway, so an empty message still
		/// yields an object. Unknown field numbers are skipped.
		/// </summary>
		private static global::Data.GameData Read(global::Data.GameData obj, global::ProtoBuf.ProtoReader source) {
			int fieldNumber;
			while ((fieldNumber = source.ReadFieldHeader()) > 0) {
				switch(fieldNumber) {
				case 100:
					if(obj==null) {
						global::ProtoBuf.ProtoReader.NoteObject(obj = new global::Data.GameData(), source);
					}
					string s0 = source.ReadString();
					// Only a non-null string overwrites key.
					if(s0!=null) obj.key = s0;
					break;
				default:
					if(obj==null) {
						global::ProtoBuf.ProtoReader.NoteObject(obj = new global::Data.GameData(), source);
					}
					source.SkipField();
					break;
				}
			}
			if(obj==null) {
				global::ProtoBuf.ProtoReader.NoteObject(obj = new global::Data.GameData(), source);
			}
			return obj;
		}

		/// <summary>
		/// Each int is written only when it is nonzero. A stored 0 is therefore not sent, and after
		/// reading the field keeps whatever new LevelData() or the instance passed to Read already
		/// held. Index uses field 99 and key uses field 100.
		/// </summary>
		private static void Write(global::Data.LevelData obj, global::ProtoBuf.ProtoWriter dest) {
			if (obj.GetType()!=typeof(global::Data.LevelData)) global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::Data.LevelData), obj.GetType());
			// Each tile goes out as its own field-1 entry with a length prefix. A null list and an
			// empty list both write nothing, so neither one is recreated on read.
			if(obj.tiles!=null)
    		    foreach(var subItem in obj.tiles) {
					global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, dest);
					var tmpItem = global::ProtoBuf.ProtoWriter.StartSubItem(subItem, dest);
					Write(subItem, dest);
					global::ProtoBuf.ProtoWriter.EndSubItem(tmpItem, dest);
				}
			int i0 = obj.height;
			if (i0!=default(int)) {
				global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, dest);
				global::ProtoBuf.ProtoWriter.WriteInt32(i0, dest);
			}
			int i1 = obj.reward;
			if (i1!=default(int)) {
				global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, dest);
				global::ProtoBuf.ProtoWriter.WriteInt32(i1, dest);
			}
			int i2 = obj.ballCount;
			if (i2!=default(int)) {
				global::ProtoBuf.ProtoWriter.WriteFieldHeader(4, global::ProtoBuf.WireType.Variant, dest);
				global::ProtoBuf.ProtoWriter.WriteInt32(i2, dest);
			}
			int i3 = obj.star1;
			if (i3!=default(int)) {
				global::ProtoBuf.ProtoWriter.WriteFieldHeader(5, global::ProtoBuf.WireType.Variant, dest);
				global::ProtoBuf.ProtoWriter.WriteInt32(i3, dest);
			}
			int i4 = obj.star2;
			if (i4!=default(int)) {
				global::ProtoBuf.ProtoWriter.WriteFieldHeader(6, global::ProtoBuf.WireType.Variant, dest);
				global::ProtoBuf.ProtoWriter.WriteInt32(i4, dest);
			}
			int i5 = obj.star3;
			if (i5!=default(int)) {
				global::ProtoBuf.ProtoWriter.WriteFieldHeader(7, global::ProtoBuf.WireType.Variant, dest);
				global::ProtoBuf.ProtoWriter.WriteInt32(i5, dest);
			}
			int i6 = obj.index;
			if (i6!=default(int)) {
				global::ProtoBuf.ProtoWriter.WriteFieldHeader(99, global::ProtoBuf.WireType.Variant, dest);
				global::ProtoBuf.ProtoWriter.WriteInt32(i6, dest);
			}
			string s7 = obj.key;
			if(s7!=null) {
				global::ProtoBuf.ProtoWriter.WriteFieldHeader(100, global::ProtoBuf.WireType.String, dest);
				global::ProtoBuf.ProtoWriter.WriteString(s7, dest);
			}
		}
		/// <summary>
		/// Fields may arrive in any order. If a number repeats, the last value read wins.
		/// </summary>
		private static global::Data.LevelData Read(global::Data.LevelData obj, global::ProtoBuf.ProtoReader source) {
			int fieldNumber;
			while ((fieldNumber = source.ReadFieldHeader()) > 0) {
				switch(fieldNumber) {
				case 1:
					if(obj==null) {
						global::ProtoBuf.ProtoReader.NoteObject(obj = new global::Data.LevelData(), source);
					}
					// An existing tiles list is appended to, not replaced. For example, if the
					// list already holds 2 tiles and the stream carries 3, the same list ends with
					// 5. A new list is assigned to obj.tiles only when tiles was null, which is
					// what the newVal10 == oldVal10 comparison detects.
					var oldVal10 = obj.tiles;
					var newVal10 = oldVal10;
					if (oldVal10==null) {
						oldVal10 = new global::System.Collections.Generic.List<global::Data.TileData>();
					}
					// TryReadFieldHeader advances only when the next header is field 1 again, so a
					// consecutive run of tiles is consumed in one pass. A later, separate run
					// re-enters case 1 and appends to the same list.
					int num10 = source.FieldNumber;
					do {
						var tmp10 = global::ProtoBuf.ProtoReader.StartSubItem(source);
						// Each tile is read into a fresh TileData, bounded by its own length
						// prefix.
						var item10 = Read((global::Data.TileData)null, source);
						global::ProtoBuf.ProtoReader.EndSubItem(tmp10, source);
						oldVal10.Add(item10);
					} while (source.TryReadFieldHeader(num10));
					newVal10 = newVal10 == oldVal10 ? null : oldVal10; if (newVal10 != null) obj.tiles = newVal10;
					break;
				case 2:
					if(obj==null) {
						global::ProtoBuf.ProtoReader.NoteObject(obj = new global::Data.LevelData(), source);
					}
					// A value present in the stream is assigned even when it is 0, so an explicit
					// 0 overwrites any earlier value.
					int i2 = source.ReadInt32();
					obj.height = i2;
					break;
				case 3:
					if(obj==null) {
						global::ProtoBuf.ProtoReader.NoteObject(obj = new global::Data.LevelData(), source);
					}
					int i3 = source.ReadInt32();
					obj.reward = i3;
					break;
				case 4:
					if(obj==null) {
						global::ProtoBuf.ProtoReader.NoteObject(obj = new global::Data.LevelData(), source);
					}
					int i4 = source.ReadInt32();
					obj.ballCount = i4;
					break;
				case 5:
					if(obj==null) {
						global::ProtoBuf.ProtoReader.NoteObject(obj = new global::Data.LevelData(), source);
					}
					int i5 = source.ReadInt32();
					obj.star1 = i5;
					break;
				case 6:
					if(obj==null) {
						global::ProtoBuf.ProtoReader.NoteObject(obj = new global::Data.LevelData(), source);
					}
					int i6 = source.ReadInt32();
					obj.star2 = i6;
					break;
				case 7:
					if(obj==null) {
						global::ProtoBuf.ProtoReader.NoteObject(obj = new global::Data.LevelData(), source);
					}
					int i7 = source.ReadInt32();
					obj.star3 = i7;
					break;
				case 99:
					if(obj==null) {
						global::ProtoBuf.ProtoReader.NoteObject(obj = new global::Data.LevelData(), source);
					}
					int i8 = source.ReadInt32();
					obj.index = i8;
					break;
				case 100:
					if(obj==null) {
						global::ProtoBuf.ProtoReader.NoteObject(obj = new global::Data.LevelData(), source);
					}
					string s9 = source.ReadString();
					if(s9!=null) obj.key = s9;
					break;
				default:
					if(obj==null) {
						global::ProtoBuf.ProtoReader.NoteObject(obj = new global::Data.LevelData(), source);
					}
					source.SkipField();
					break;
				}
			}
			if(obj==null) {
				global::ProtoBuf.ProtoReader.NoteObject(obj = new global::Data.LevelData(), source);
			}
			return obj;
		}

		/// <summary>
		/// Levels use the same repeated field-1 scheme as tiles. A null or empty list writes
		/// nothing.
		/// </summary>
		private static void Write(global::Data.PackData obj, global::ProtoBuf.ProtoWriter dest) {
			if (obj.GetType()!=typeof(global::Data.PackData)) global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::Data.PackData), obj.GetType());
			if(obj.levels!=null)
    		    foreach(var subItem in obj.levels) {
					global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, dest);
					var tmpItem = global::ProtoBuf.ProtoWriter.StartSubItem(subItem, dest);
					Write(subItem, dest);
					global::ProtoBuf.ProtoWriter.EndSubItem(tmpItem, dest);
				}
		}
		private static global::Data.PackData Read(global::Data.PackData obj, global::ProtoBuf.ProtoReader source) {
			int fieldNumber;
			while ((fieldNumber = source.ReadFieldHeader()) > 0) {
				switch(fieldNumber) {
				case 1:
					if(obj==null) {
						global::ProtoBuf.ProtoReader.NoteObject(obj = new global::Data.PackData(), source);
					}
					// Levels are appended to an existing list. A new list is assigned only when
					// levels was null.
					var oldVal0 = obj.levels;
					var newVal0 = oldVal0;
					if (oldVal0==null) {
						oldVal0 = new global::System.Collections.Generic.List<global::Data.LevelData>();
					}
					int num0 = source.FieldNumber;
					do {
						var tmp0 = global::ProtoBuf.ProtoReader.StartSubItem(source);
						// Each level is read into a fresh LevelData, which reads its own tiles in
						// turn.
						var item0 = Read((global::Data.LevelData)null, source);
						global::ProtoBuf.ProtoReader.EndSubItem(tmp0, source);
						oldVal0.Add(item0);
					} while (source.TryReadFieldHeader(num0));
					newVal0 = newVal0 == oldVal0 ? null : oldVal0; if (newVal0 != null) obj.levels = newVal0;
					break;
				default:
					if(obj==null) {
						global::ProtoBuf.ProtoReader.NoteObject(obj = new global::Data.PackData(), source);
					}
					source.SkipField();
					break;
				}
			}
			if(obj==null) {
				global::ProtoBuf.ProtoReader.NoteObject(obj = new global::Data.PackData(), source);
			}
			return obj;
		}

		/// <summary>
		/// Both members are optional, and a null one is omitted. GameData goes as field 1 and
		/// PackData as field 2.
		/// </summary>
		private static void Write(global::Data.Root obj, global::ProtoBuf.ProtoWriter dest) {
			if (obj.GetType()!=typeof(global::Data.Root)) global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::Data.Root), obj.GetType());
			global::Data.GameData ss0 = obj.gameData;
			if(ss0!=null) {
				global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, dest);
				var tmp0 = global::ProtoBuf.ProtoWriter.StartSubItem(ss0, dest);
				Write(ss0, dest);
				global::ProtoBuf.ProtoWriter.EndSubItem(tmp0, dest);
			}
			global::Data.PackData ss1 = obj.pack;
			if(ss1!=null) {
				global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.String, dest);
				var tmp1 = global::ProtoBuf.ProtoWriter.StartSubItem(ss1, dest);
				Write(ss1, dest);
				global::ProtoBuf.ProtoWriter.EndSubItem(tmp1, dest);
			}
		}
		private static global::Data.Root Read(global::Data.Root obj, global::ProtoBuf.ProtoReader source) {
			int fieldNumber;
			while ((fieldNumber = source.ReadFieldHeader()) > 0) {
				switch(fieldNumber) {
				case 1:
					if(obj==null) {
						global::ProtoBuf.ProtoReader.NoteObject(obj = new global::Data.Root(), source);
					}
					// The current gameData is passed into Read, so a repeated field 1 merges into
					// the same instance rather than replacing it. Because the shown Read overloads
					// never return null, the assignment changes obj.gameData only when it was
					// null.
					global::Data.GameData newVal0 = obj.gameData, oldVal0 = newVal0;
					var tmp0 = global::ProtoBuf.ProtoReader.StartSubItem(source);
					newVal0 = Read(oldVal0, source);
					global::ProtoBuf.ProtoReader.EndSubItem(tmp0, source);
					if (newVal0 != null) obj.gameData = newVal0;
					break;
				case 2:
					if(obj==null) {
						global::ProtoBuf.ProtoReader.NoteObject(obj = new global::Data.Root(), source);
					}
					// Pack merges the same way. A second field 2 appends its levels to the
					// existing levels list.
					global::Data.PackData newVal1 = obj.pack, oldVal1 = newVal1;
					var tmp1 = global::ProtoBuf.ProtoReader.StartSubItem(source);
					newVal1 = Read(oldVal1, source);
					global::ProtoBuf.ProtoReader.EndSubItem(tmp1, source);
					if (newVal1 != null) obj.pack = newVal1;
					break;
				default:
					if(obj==null) {
						global::ProtoBuf.ProtoReader.NoteObject(obj = new global::Data.Root(), source);
					}
					source.SkipField();
					break;
				}
			}
			if(obj==null) {
				global::ProtoBuf.ProtoReader.NoteObject(obj = new global::Data.Root(), source);
			}
			return obj;
		}

		/// <summary>
		/// Type, life and moveRange go out as fields 1 to 3, and each is sent only when it is
		/// nonzero. A tile whose three fields are all 0 is written as an empty sub-message.
		/// </summary>
		private static void Write(global::Data.TileData obj, global::ProtoBuf.ProtoWriter dest) {
			if (obj.GetType()!=typeof(global::Data.TileData)) global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::Data.TileData), obj.GetType());
			int i0 = obj.type;
			if (i0!=default(int)) {
				global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
				global::ProtoBuf.ProtoWriter.WriteInt32(i0, dest);
			}
			int i1 = obj.life;
			if (i1!=default(int)) {
				global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, dest);
				global::ProtoBuf.ProtoWriter.WriteInt32(i1, dest);
			}
			int i2 = obj.moveRange;
			if (i2!=default(int)) {
				global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, dest);
				global::ProtoBuf.ProtoWriter.WriteInt32(i2, dest);
			}
		}
		/// <summary>
		/// Fields are read in any order. A repeated number overwrites the earlier value, and an
		/// explicit 0 is assigned like any other value.
		/// </summary>
		private static global::Data.TileData Read(global::Data.TileData obj, global::ProtoBuf.ProtoReader source) {
			int fieldNumber;
			while ((fieldNumber = source.ReadFieldHeader()) > 0) {
				switch(fieldNumber) {
				case 1:
					if(obj==null) {
						global::ProtoBuf.ProtoReader.NoteObject(obj = new global::Data.TileData(), source);
					}
					int i0 = source.ReadInt32();
					obj.type = i0;
					break;
				case 2:
					if(obj==null) {
						global::ProtoBuf.ProtoReader.NoteObject(obj = new global::Data.TileData(), source);
					}
					int i1 = source.ReadInt32();
					obj.life = i1;
					break;
				case 3:
					if(obj==null) {
						global::ProtoBuf.ProtoReader.NoteObject(obj = new global::Data.TileData(), source);
					}
					int i2 = source.ReadInt32();
					obj.moveRange = i2;
					break;
				default:
					if(obj==null) {
						global::ProtoBuf.ProtoReader.NoteObject(obj = new global::Data.TileData(), source);
					}
					source.SkipField();
					break;
				}
			}
			// An empty sub-message still produces a TileData here, so an all-zero tile written by
			// the overload above comes back as an element and the tile count is kept.
			if(obj==null) {
				global::ProtoBuf.ProtoReader.NoteObject(obj = new global::Data.TileData(), source);
			}
			return obj;
		}

	}

}
#pragma warning restore CS1591, CS0612, CS3021, IDE1006
