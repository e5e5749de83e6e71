/*
 * Save-data root, a DataContainer specialized for Data.Root with no members of its own.
 */
using Data;
using UnityEngine;
using UnityEngine.Assertions;

namespace Data.SaveData;

public class Root : DataContainer<Data.Root>
{
}
