using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Tells when the player's character changes its suit.</summary>
public static class LTCharactor
{
    public static event Action OnChangeSuitEvt;
}

/// <summary>A pet the player may own; "buyrole" items unlock it.</summary>
public class Pet
{
    public int id;
    public string name;
    public bool IsLock = true;
}

public static class PetManager
{
    public static Dictionary<int, Pet> allPetList = new Dictionary<int, Pet>();
}

/// <summary>A role (character) the player may own; "buyrole" items unlock it.</summary>
public class Role
{
    public int id;
    public bool IsLock = true;
}

public enum JueseEnum
{
    bearDa1,
    bearEr1,
    GTQ1
}

/// <summary>A character's level.</summary>
public class Juese
{
    public JueseEnum type;
    public int level = 1;
}

/// <summary>The player's characters (juese) and roles.</summary>
public class JueseDataManager
{
    public static readonly JueseDataManager instance = new JueseDataManager();

    static readonly List<Role> roles = new List<Role>();
    readonly Dictionary<JueseEnum, Juese> juese = new Dictionary<JueseEnum, Juese>();

    public static List<Role> GetRoleList()
    {
        return roles;
    }

    public Juese GetJuese(JueseEnum type)
    {
        Juese j;
        if (!juese.TryGetValue(type, out j))
        {
            j = new Juese { type = type };
            juese[type] = j;
        }
        return j;
    }
}

/// <summary>The money tree of the farm map; the market has none, so Instance stays null.</summary>
public class MoneyTreeManager : MonoBehaviour
{
    public static MoneyTreeManager Instance;

    void Awake()
    {
        Instance = this;
    }

    public void AfterOnlineGetTreeState()
    {
    }
}

/// <summary>The silo of the farm map: its level and the sells left.</summary>
public class SiloManager
{
    public static readonly SiloManager Instance = new SiloManager();

    public int Level;
    public int SellsLeft;
}

/// <summary>The hero figure on the farm map: hidden while visiting.</summary>
public class BuildingHeroController : MonoBehaviour
{
    public static BuildingHeroController Instance;

    void Awake()
    {
        Instance = this;
    }

    public void setVisible(bool visible)
    {
        gameObject.SetActive(visible);
    }
}

/// <summary>Checks the notice picture's version (the notice is downloaded when it is newer).</summary>
public class DownloadNoticePic : MonoBehaviour
{
    public static DownloadNoticePic instance;
    public int noticeVersion;

    void Awake()
    {
        instance = this;
    }

    public void noticeVersionCheck()
    {
        PlayerPrefs.SetInt("NoticeVersion", noticeVersion);
    }
}
