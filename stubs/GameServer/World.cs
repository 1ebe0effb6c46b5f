// Stand-in for the game's server (part of stubs/GameServer): what the server keeps, in memory,
// filled only by the requests the game sends.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    public class Player
    {
        public ulong Uid;
        public string Name = "";
        public int Level;
        public int Icon;
        public int Vip;
        public int Sex;
        public string Birthday = "";
        public JsonNode Role;             // the role of the last cloud save
        public JsonNode Memory;           // the market record of the last cloud save
        public long Praise;               // market ranking score
        public long Money;                // money ranking score
        public readonly HashSet<ulong> Friends = new HashSet<ulong>();
        public readonly Dictionary<ulong, string> Invites = new Dictionary<ulong, string>();  // from -> content
        public readonly List<Mail> Mails = new List<Mail>();
        public readonly List<Car> Cars = new List<Car>();
        public int CarCount = World.FirstCarCount;
        public readonly SortedDictionary<int, Lot> Lots = new SortedDictionary<int, Lot>();
        public readonly Dictionary<int, int> ShopWorkCount = new Dictionary<int, int>();  // shop -> finished shifts
        public string Group = World.WorldGroup;
        public bool IsNpc;                // the single-player friend each player has ("999" + the player's uid)
    }

    public class Mail
    {
        public string Id;
        public string Title;
        public long Coin;
        public long? Sp;                  // research points, on a shift's mail
        public long CreateTime;
    }

    public class Car
    {
        public int Id;
        public int Level = 1;
        public long BuyTime;
        public ulong ParkedAt;   // 0: in the garage
        public int LotId = -1;
        public long ParkTime;
    }

    public class Lot
    {
        public int Id;
        public int Level = 1;
        public bool Unlock;
        public ulong CarOwner;
        public Car Car;
    }

    public class Shift
    {
        public ulong Worker;
        public ulong Owner;
        public int Shop;
        public int Hours;
        public long EndTime;   // unix seconds
    }

    public class World
    {
        public const int FirstCarCount = 2;
        public const int LotCount = 6;     // a market's parking lots, locked until bought
        public const string WorldGroup = "world";

        public readonly Dictionary<ulong, Player> Players = new Dictionary<ulong, Player>();
        public readonly Dictionary<string, List<JsonNode>> Chats = new Dictionary<string, List<JsonNode>>();
        public readonly List<Shift> Shifts = new List<Shift>();
        private long nextId;

        public static long Now() => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        public string NewId() => (++nextId).ToString();

        public Player Get(ulong uid)
        {
            if (uid == 0) return null;
            if (!Players.TryGetValue(uid, out var p))
            {
                p = new Player { Uid = uid };
                for (int i = 1; i <= LotCount; i++) p.Lots[i] = new Lot { Id = i };
                Players[uid] = p;
            }
            return p;
        }

        public Player Find(ulong uid) => Players.TryGetValue(uid, out var p) ? p : null;

        /// <summary>The NPC friend of a player, as the game names it ("999" + uid): a level-20
        /// market whose lots are all open.</summary>
        public Player Npc(Player of)
        {
            Player npc = Get(ulong.Parse("999" + of.Uid));
            if (npc.IsNpc) return npc;
            npc.IsNpc = true;
            npc.Level = 20;
            npc.Birthday = "1992-10-1";
            foreach (Lot l in npc.Lots.Values) l.Unlock = true;
            return npc;
        }

        /// <summary>A player that a request names: the caller's NPC, or a known player (null if none).</summary>
        public Player Target(Player me, ulong uid) => uid.ToString() == "999" + me.Uid ? Npc(me) : Find(uid);

        /// <summary>The last 50 messages of a chat.</summary>
        public List<JsonNode> Chat(string id)
        {
            if (!Chats.TryGetValue(id, out var list)) Chats[id] = list = new List<JsonNode>();
            return list;
        }

        public void AddChat(string id, JsonNode msg)
        {
            var list = Chat(id);
            list.Add(msg);
            if (list.Count > 50) list.RemoveAt(0);
        }
    }
}
