/*
 * Loads every proto table from one JSON text asset the first time instance is read, and keeps it
 * for the rest of the run. Each row is built with its type's parameterless constructor and filled
 * by ProtoOverride.SetMembers, which converts plain values into fields by name and recurses into
 * lists of records; the row then gets its key as id. All rows share one id key space, so lookups
 * go by id and the requested type only filters the result. The other helpers parse comma and colon
 * text forms, and ProtoExpression keeps a static function registry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The game's static data (protos) by id, and its settings. Protos are read from the TextAsset
/// "protos/ProtoDatabase": { "TypeName": { "id": { "member": value, ... } }, "settings": { ... } }.
/// </summary>
public class SVProtoDatabase
{
    /// <summary>
    /// Assigned before Load runs, so a read of instance during loading gets this partly filled
    /// object instead of starting a second load.
    /// </summary>
    static SVProtoDatabase database;
    public static SVProtoDatabase instance
    {
        get
        {
            // Loaded at most once: if Load throws, the exception reaches the caller, but database
            // stays set, so later reads see only the rows stored before the failure.
            if (database == null)
            {
                database = new SVProtoDatabase();
                database.Load();
            }
            return database;
        }
    }

    /// <summary>
    /// Every proto row of every type, keyed by its row id; an id used in two tables leaves only the
    /// proto stored last.
    /// </summary>
    public Dictionary<string, object> datas = new Dictionary<string, object>();
    /// <summary>
    /// Empty until Load finds a "settings" object.
    /// </summary>
    public Dictionary<string, object> settings = new Dictionary<string, object>();

    void Load()
    {
        TextAsset asset = Resources.Load<TextAsset>("protos/ProtoDatabase");
        // A missing asset, or a top level that is not an object, leaves both dictionaries empty,
        // so every lookup returns null.
        Dictionary<string, object> all = asset == null ? null : SVBlobIO.ParseJson(asset.text) as Dictionary<string, object>;
        if (all == null) return;
        foreach (KeyValuePair<string, object> table in all)
        {
            Dictionary<string, object> rows = table.Value as Dictionary<string, object>;
            // "settings" is taken whole and never built into protos, even if a type of that name
            // exists.
            if (table.Key == "settings")
            {
                settings = rows;
                continue;
            }
            // Type.GetType with a bare name searches only the calling assembly and the core
            // library; a table named for any other type, or whose value is not an object, is
            // skipped without notice.
            Type type = Type.GetType(table.Key);
            if (type == null || rows == null) continue;
            foreach (KeyValuePair<string, object> row in rows)
            {
                // The type needs a public parameterless constructor; without one, CreateInstance
                // throws and the load ends.
                object proto = Activator.CreateInstance(type);
                // A row whose value is not an object reaches SetMembers as null and keeps every
                // field at its default.
                ProtoOverride.SetMembers(proto, row.Value as Dictionary<string, object>);
                FieldInfo id = type.GetField("id");
                // Set after the members, so the row key wins over any "id" member in the row; the
                // row "Level_3" gets id "Level_3".
                if (id != null) id.SetValue(proto, row.Key);
                // Indexer assignment, so a repeated id replaces the earlier proto instead of
                // throwing.
                datas[row.Key] = proto;
            }
        }
    }

    public static T GetDataByTypeAndId<T>(string id) where T : class
    {
        object data;
        // Gives null for a null id or an unknown id.
        if (id == null || !instance.datas.TryGetValue(id, out data)) return null;
        // Also null when the stored proto is another type, e.g. asking for ProtoSound with the id
        // of a ProtoLevel row.
        return data as T;
    }

    public static ProtoLevel GetProtoLevelForLevel(int level)
    {
        // Level 3 looks up the id "Level_3".
        return GetDataByTypeAndId<ProtoLevel>("Level_" + level);
    }

    public static string GetSetting(string name)
    {
        object value;
        // A missing name or a null value gives null; any other value comes back through its
        // ToString, so a number comes back as text.
        return instance.settings.TryGetValue(name, out value) && value != null ? value.ToString() : null;
    }
}

/// <summary>Sets a proto's members from their text forms.</summary>
public abstract class ProtoOverride
{
    /// <summary>
    /// Runs after Apply has set every entry, so an override can read all the fields it was just
    /// given.
    /// </summary>
    public abstract void Override();

    /// <summary>Members whose type the plain setter does not know.</summary>
    protected virtual void HandleCustomType(ProtoMemberEntry entry, FieldInfo fInfo)
    {
    }

    /// <summary>Takes the members of a proto record: plain values into the fields of the same name, the rest to HandleCustomType.</summary>
    public void Apply(List<ProtoMemberEntry> entries)
    {
        foreach (ProtoMemberEntry entry in entries)
        {
            // GetType() is the runtime subclass, so entries match its public fields by exact name;
            // an unknown name is skipped.
            FieldInfo fInfo = GetType().GetField(entry.mName);
            if (fInfo == null) continue;
            // The test uses the declared mType, not the value's own type. A null value is stored
            // as is, and a declared type that fits the field is stored directly. Anything else
            // goes to HandleCustomType, including an entry with no mType, since
            // IsAssignableFrom(null) is false. The base HandleCustomType drops such entries unless
            // a subclass overrides it.
            if (entry.mValue == null || fInfo.FieldType.IsAssignableFrom(entry.mType)) fInfo.SetValue(this, entry.mValue);
            else HandleCustomType(entry, fInfo);
        }
        Override();
    }

    /// <summary>
    /// Fills the public fields of target from one parsed record, matching each member by its exact
    /// name.
    /// </summary>
    public static void SetMembers(object target, Dictionary<string, object> members)
    {
        if (members == null) return;
        foreach (KeyValuePair<string, object> member in members)
        {
            FieldInfo field = target.GetType().GetField(member.Key);
            // Unknown names and null values leave the field as it was, which is how initialized
            // defaults such as an empty fixedDrops survive.
            if (field == null || member.Value == null) continue;
            Type type = field.FieldType;
            List<object> rows = member.Value as List<object>;
            // Only a generic list type qualifies; string[] also implements IList but is not
            // generic, so it falls through to the comma split below.
            if (rows != null && typeof(IList).IsAssignableFrom(type) && type.IsGenericType)
            {
                // A list of records (a quest's actions): each row's members go into a new element.
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object row in rows)
                {
                    // Each element type needs a public parameterless constructor.
                    object element = Activator.CreateInstance(type.GetGenericArguments()[0]);
                    // A row that is not an object leaves this element at its defaults, but the
                    // element is still added.
                    SetMembers(element, row as Dictionary<string, object>);
                    list.Add(element);
                }
                field.SetValue(target, list);
                continue;
            }
            // Enums parse by member name, so "Barn" gives FarmStorageType.Barn, and an unknown
            // name throws. A string[] comes from the comma text. Anything else goes through
            // Convert.ChangeType with the invariant culture, so "1.5" becomes 1.5f on every
            // device; a value Convert cannot turn into the field's type throws and stops the load.
            field.SetValue(target, type.IsEnum ? Enum.Parse(type, member.Value.ToString()) :
                type == typeof(string[]) ? CreateStringArrayWithString(member.Value.ToString()) :
                Convert.ChangeType(member.Value, type, CultureInfo.InvariantCulture));
        }
    }

    protected T CreateEnum<T>(string value)
    {
        // Null or empty gives default(T), the member with value 0 (ProtoSoundGroup.Music, for
        // one); text that neither names a member nor is a number makes Enum.Parse throw.
        return string.IsNullOrEmpty(value) ? default(T) : (T)Enum.Parse(typeof(T), value);
    }

    /// <summary>"a,b,c" to its parts.</summary>
    protected static string[] CreateStringArrayWithString(string value)
    {
        // Parts are not trimmed and empty parts stay: "a, b" gives "a" and " b", and "a,,b" gives
        // three parts.
        return string.IsNullOrEmpty(value) ? new string[0] : value.Split(',');
    }

    /// <summary>"coin:10,key:2" to (item, amount) pairs.</summary>
    protected static KeyValuePair<string, int>[] CreatePairArray(string value)
    {
        List<KeyValuePair<string, int>> pairs = new List<KeyValuePair<string, int>>();
        foreach (string part in CreateStringArrayWithString(value))
        {
            string[] kv = part.Split(':');
            // A part without a colon counts 0, and text after a second colon is ignored, so
            // "coin:10,key" gives (coin, 10) and (key, 0); int.Parse throws on a count that is not
            // a number.
            pairs.Add(new KeyValuePair<string, int>(kv[0], kv.Length > 1 ? int.Parse(kv[1]) : 0));
        }
        return pairs.ToArray();
    }

    /// <summary>"k1:v1,k2:v2" to a dictionary.</summary>
    protected static Dictionary<K, V> CreateDic<K, V>(string value)
    {
        Dictionary<K, V> dic = new Dictionary<K, V>();
        foreach (string part in CreateStringArrayWithString(value))
        {
            string[] kv = part.Split(':');
            // No culture is passed, so the current culture applies here, unlike in SetMembers. A
            // key without a value converts the empty string, which gives "" for string values and
            // throws for numbers. A repeated key keeps its last value: "a:1,a:2" gives a → 2.
            dic[(K)Convert.ChangeType(kv[0], typeof(K))] = (V)Convert.ChangeType(kv.Length > 1 ? kv[1] : string.Empty, typeof(V));
        }
        return dic;
    }
}

/// <summary>One member of a proto record: name, declared type and value.</summary>
public class ProtoMemberEntry
{
    public string mName;
    public Type mType;
    public object mValue;
}

/// <summary>An expression in reverse Polish notation, with the functions it may call.</summary>
public class ProtoExpression
{
    /// <summary>
    /// One table shared by all expressions, mapping a name to its argument types and function; only
    /// the length of the type array is ever checked here.
    /// </summary>
    static readonly Dictionary<string, KeyValuePair<Type[], Func<object[], object>>> functions = new Dictionary<string, KeyValuePair<Type[], Func<object[], object>>>();

    public string[] rpnStream = new string[0];

    public static void RegisterFunction(string name, Type[] argTypes, Func<object[], object> function)
    {
        // Registering a name again replaces the earlier entry; a null type array means no
        // arguments.
        functions[name] = new KeyValuePair<Type[], Func<object[], object>>(argTypes ?? new Type[0], function);
    }

    public static void CheckArgCount(string name, object[] args)
    {
        // An unregistered name expects 0 arguments, so it passes with no arguments and fails only
        // when CallFunction looks it up.
        int expected = functions.ContainsKey(name) ? functions[name].Key.Length : 0;
        int given = args == null ? 0 : args.Length;
        if (expected != given)
        {
            throw new ArgumentException(string.Format("{0} takes {1} arguments, got {2}", name, expected, given));
        }
    }

    public static object CallFunction(string name, object[] args)
    {
        // Makes no count check of its own and throws KeyNotFoundException for an unregistered
        // name; args reach the function unchanged.
        return functions[name].Value(args);
    }
}

/// <summary>The text form of an expression: its RPN tokens separated by spaces.</summary>
public class ProtoExpressionOverride
{
    public string[] rpnStream = new string[0];

    public static ProtoExpressionOverride create(ProtoExpression expression)
    {
        // The array is shared, not copied, so changing a token in one object changes it in the
        // other.
        return new ProtoExpressionOverride { rpnStream = expression.rpnStream };
    }

    public static ProtoExpressionOverride create(string text)
    {
        // Splits on single spaces, so two spaces in a row give an empty token; for text without
        // doubled spaces, ToString gives back the same text.
        return new ProtoExpressionOverride { rpnStream = string.IsNullOrEmpty(text) ? new string[0] : text.Split(' ') };
    }

    public override string ToString()
    {
        return string.Join(" ", rpnStream);
    }
}

/// <summary>Marks the method that registers a class's expression functions.</summary>
[AttributeUsage(AttributeTargets.Method)]
public class ProtoExpressionMethodTableSetup : Attribute
{
}

public class ProtoInventoryItem
{
    public string id;
    public string name;
    public string icon;
    public string hint;
    public int levelUnlock;
    /// <summary>What one of it costs in the hard currency.</summary>
    public int premiumCost;

    public string GetItemName()
    {
        // Falls back to the id when the table gives no name.
        return name ?? id;
    }

    public string GetItemNameToken(int count)
    {
        // No plural handling: count 3 with the name "Coin" gives "3 Coin".
        return count + " " + GetItemName();
    }

    public string GetHintText()
    {
        return hint ?? string.Empty;
    }

    public bool locked()
    {
        // Locked until the current level reaches levelUnlock: with levelUnlock 5, the item is
        // locked at level 4 and open at 5. A row without levelUnlock leaves it 0.
        return SVLevelManager.CurLevel < levelUnlock;
    }
}

public class ProtoLevel
{
    public string id;
    public int xpRequirement;
}

public class ProtoLootTable
{
    public string id;
    /// <summary>
    /// Starts empty so that a row without fixedDrops has no drops instead of a null array.
    /// </summary>
    public Currency.Item[] fixedDrops = new Currency.Item[0];
}

public class ProtoMill
{
    public string id;
    public string lootTableId;
}

/// <summary>
/// Rows give the member name as text, which SetMembers parses by name.
/// </summary>
public enum ProtoSoundGroup
{
    Music,
    Ambient,
    Sfx,
    Ui
}

public class ProtoSound
{
    public string id;
    public ProtoSoundGroup group;
    public bool forceStinger;
    public string[] soundFiles;
    public bool is3D;
    public bool loop;
    public float volume;
}

public enum FarmStorageType
{
    Silo,
    Barn
}

public class ProtoStorageLevel
{
    public string id;
    public int level;
    public int totalItems;
    public FarmStorageType type;
    public KeyValuePair<string, int>[] upgradeCosts;
}

public enum TargetedIAPType
{
    None,
    Starter,
    Offer
}

public enum PlayerPurchaseCategory
{
    NonPayer,
    Payer
}

public enum PlayerPurchaseTier
{
    Low,
    Mid,
    High
}

public class ProtoTargetedIAP
{
    public string id;
    public TargetedIAPType IAPType;
    public PlayerPurchaseCategory category;
    public PlayerPurchaseTier tier;
}

public class ProtoTreasureChest
{
    public string id;
    public string lootTableId;
    public string prefab;
}

public class ProtoTrollMerchantItemMap
{
    public string id;
    public string[] ingredients;
    public string merchantId;
    public string[] trollofferitems;
}

public class ProtoTuning
{
    public string id;
    public ProtoExpression expressionValue;
    public string stringValue;
}

public class ProtoUIManagerData
{
    public string id;
    public string[] alphaSplittedAtlases;
    public string[] atlasPrefabs;
    public string[] dialogPrefabs;
    public Dictionary<string, string> prefabNameFromComponentType;
}

public class ProtoWorkshop
{
    public string id;
    public int blobLoadLimit;
    public int buildAmount;
    public string buildItem;
    public int constructionAccelerationCashCost;
    public string constructionLoot;
    public int constructionSteps;
    public int constructionTimeSeconds;
    public string description;
    public int groupLimit;
    public string groupName;
    public string icon;
    public int levelUnlock;
    public int marketCategory;
    public string marketIcon;
    public int marketPriority;
    public int maxInstances;
    public string name;
    public string prefab;
    public KeyValuePair<string, int>[] purchaseCosts;
    public int sellPrice;
    public bool showInMarket;
    public string spawnName;
    public bool suppressAvailabilityAlert;
    public KeyValuePair<string, int>[] upgradeCosts;
}

public class ProtoWorkshopLevel
{
    public string id;
    public float ingredientDiscount;
    public int limit;
    public float timeDiscount;
    public KeyValuePair<string, int>[] upgradeCosts;
}
