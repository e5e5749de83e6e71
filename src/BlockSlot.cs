/*
 * Grid cell that holds a block and a snapshot of its life and index for undo.
 */
using UnityEngine;
using Alpha;

public class BlockSlot
{
    public BlockSlot()
    {
        Block       = null;
        PrevIndex   = -1;
    }

    ~BlockSlot()
    {
        Block       = null;
        PrevLife    = -1;
        PrevIndex   = -1;
    }

    public CBlock Block { get; set; }

    public int PrevLife { get; private set; }

    public int PrevIndex { get; private set; }        

    /// <summary>
    /// A slot counts as empty when it has no block, a None tile, or a block already marked for
    /// removal.
    /// </summary>
    public bool HasBlock()
    {
        if (Block == null)          return false;
        if (Block.TT == TileType.None) return false;
        if (Block.IsRemove)         return false;

        return true;
    }

    /// <summary>
    /// A value of -1 in both fields marks that there was no live block when the snapshot was taken.
    /// </summary>
    public void SetUndoData()
    {
        if (!HasBlock())
        {
            PrevLife    = -1;
            PrevIndex   = -1;
            return;
        }

        PrevLife    = Block.Life;
        PrevIndex   = Block.Index;
    }

    /// <summary>
    /// Block must be non-null here, since it is dereferenced directly; the saved life is handed
    /// back to it.
    /// </summary>
    public void Undo()
    {
        Block.Undo( PrevLife );
    }
}
