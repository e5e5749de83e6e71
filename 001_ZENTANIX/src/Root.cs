using Data;
using UnityEngine;
using UnityEngine.Assertions;

/// <summary>
/// Binds the generic data container to the Data.Root type.
/// </summary>
public class Root : DataContainer<Data.Root>
{
}
