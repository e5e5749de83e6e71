namespace ZENTANIX.SimpleJSON
{
    /// <summary>
    /// Kind of a node: the first byte of its binary form, and how a value is written as JSON.
    /// </summary>
    public enum JSONBinaryTag
    {
        Class,
        Value,
        IntValue,
        DoubleValue,
        BoolValue,
        FloatValue,
    }
}
