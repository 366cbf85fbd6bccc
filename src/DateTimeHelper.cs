// Unix time for the "last read/checked" marks.
using System;

public class DateTimeHelper
{
    /// <summary>
    /// Whole seconds since the Unix epoch in UTC, narrowed to int.
    /// </summary>
    public static int getUnixTimeStamp()
    {
        return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }
}
