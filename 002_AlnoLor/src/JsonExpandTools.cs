/*
 * Registers four LitJson importers when the component starts. They let JsonMapper fill long fields
 * from JSON ints or strings, and ulong fields from JSON strings or longs. The delegates are
 * created once in static fields and reused on later calls of LitJsonExpand.
 */
using System;
using LitJson;
using UnityEngine;

public class JsonExpandTools : MonoBehaviour
{
    // Use this for initialization
    public void Start()
    {
        LitJsonExpand();
    }

    public void LitJsonExpand()
    {
        if(intToLongImporter == null)
        {
            intToLongImporter = new ImporterFunc<int, long>(IntToLong);
        }
        JsonMapper.RegisterImporter(intToLongImporter);
        if(stringToULongImporter == null)
        {
            stringToULongImporter = new ImporterFunc<string, ulong>(StringToULong);
        }
        JsonMapper.RegisterImporter(stringToULongImporter);
        if(longToULongImporter == null)
        {
            longToULongImporter = new ImporterFunc<long, ulong>(LongToULong);
        }
        JsonMapper.RegisterImporter(longToULongImporter);
        if(stringToLongImporter == null)
        {
            stringToLongImporter = new ImporterFunc<string, long>(StringToLong);
        }
        JsonMapper.RegisterImporter(stringToLongImporter);
    }

    //重写litjson的int导入器（把int值转为long值）
    private static long IntToLong(int value)
    {
        return (long)value;
    }

    private static ImporterFunc<int, long> intToLongImporter;

    //重写litjson的string导入器（把string转为ulong值）
    private static ulong StringToULong(string value)
    {
        // Convert.ToUInt64 returns 0 for a null string and throws on text that is not an unsigned
        // number.
        return Convert.ToUInt64(value);
    }

    private static ImporterFunc<string, ulong> stringToULongImporter;

    //重写litjson的long导入器（把long转成ulong）
    private static ulong LongToULong(long value)
    {
        // Goes through the decimal text, so any negative long throws OverflowException.
        return ulong.Parse(value.ToString());
    }

    private static ImporterFunc<long, ulong> longToULongImporter;

    //重写litjson的string导入器（把string转为long值）
    private static long StringToLong(string value)
    {
        // Unlike the string-to-ulong importer, a null string throws here instead of giving 0.
        return Int64.Parse(value);
    }

    private static ImporterFunc<string, long> stringToLongImporter;
}
