// Stand-in for the game's server (part of stubs/GameServer): families and the socket ranking.
// A player creates a family (0xa0401) or applies to one (0xa0402); the family keeps its members,
// applicants and news in memory, and its members are sent the family's info (FamilyInfoResponse)
// whenever it changes. A member's family chat (0x100a0504) goes to every member online
// (FamilyChatResponse). 0xa080a answers a ranking list by type (RankingResponse).
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    public class Family
    {
        public int Id;
        public string Name = "";
        public int Level = 1;
        public ulong Leader;
        public readonly List<ulong> Members = new List<ulong>();
        public readonly List<ulong> Applicants = new List<ulong>();
        public readonly List<string> News = new List<string>();
    }

    public partial class Server
    {
        public const uint FAMILY_CREATE = 0xa0401, FAMILY_APPLY = 0xa0402, FAMILY_CHAT = 0x100a0504, RANK_VIEW = 0xa080a;
        // Message ids of the family answers (AlnoLor.NetworkManager).
        public const ushort FAMILY_CHAT_RESP = 0x30, FAMILY_CREATION_RESP = 0x31, FAMILY_INFO_RESP = 0x34, RANKING_RESP = 0x39;
        public const int FamilyMemberLimit = 30;
        // RankType values the socket ranking answers.
        private const byte RANK_FARMLEVEL = 1;

        public readonly List<Family> families = new List<Family>();

        public Family FamilyOf(ulong uid) => families.FirstOrDefault(f => f.Members.Contains(uid));

        partial void AddFamilyCommands()
        {
            // Name (8-bit string): a player in no family founds one under a name not taken.
            commands[FAMILY_CREATE] = (s, r) =>
            {
                string name = r.String8();
                if (name.Length == 0 || FamilyOf(s.Uid) != null || families.Any(f => f.Name == name))
                {
                    s.Send(Lite(FAMILY_CREATE, 1));
                    return;
                }
                var family = new Family { Id = families.Count + 1, Name = name, Leader = s.Uid };
                family.Members.Add(s.Uid);
                families.Add(family);
                s.Send(new WireWriter().Byte(STATELESS_MESSAGE_PROTOCOL).UInt16(FAMILY_CREATION_RESP).Byte(0).Frame());
                SendFamilyInfo(family);
            };
            // Family id (32-bit): a player in no family asks to join; the members see the request
            // in the family's news.
            commands[FAMILY_APPLY] = (s, r) =>
            {
                int id = r.Int32();
                Family family = families.FirstOrDefault(f => f.Id == id);
                if (family == null || FamilyOf(s.Uid) != null || family.Applicants.Contains(s.Uid))
                {
                    s.Send(Lite(FAMILY_APPLY, 1));
                    return;
                }
                family.Applicants.Add(s.Uid);
                family.News.Add("FamilyNewsApply|" + world.Get(s.Uid).Name);
                s.Send(Lite(FAMILY_APPLY, 0));
                SendFamilyInfo(family);
            };
            // The chat message (its JSON, 16-bit string), to the members with the sender's face; no
            // red packet goes with it (id 0).
            commands[FAMILY_CHAT] = (s, r) =>
            {
                string json = r.String16();
                Family family = FamilyOf(s.Uid);
                if (family == null)
                {
                    s.Send(Lite(FAMILY_CHAT, 1));
                    return;
                }
                Player p = world.Get(s.Uid);
                byte[] frame = new WireWriter().Byte(STATELESS_MESSAGE_PROTOCOL).UInt16(FAMILY_CHAT_RESP).Byte(0).Byte(1)
                    .UInt64(p.Uid).String8(p.Name).Int16((short)p.Level).Int32(p.Icon).String16(json).Frame();
                foreach (Session t in sessions.Where(x => family.Members.Contains(x.Uid))) t.Send(frame);
            };
            // Ranking type (byte): the farm level ranking of all players, then the asker's place
            // (-1 when not listed).
            commands[RANK_VIEW] = (s, r) =>
            {
                byte type = r.Byte();
                if (type != RANK_FARMLEVEL)
                {
                    s.Send(Lite(RANK_VIEW, 1));
                    return;
                }
                List<Player> ranked = world.Players.Values.OrderByDescending(p => p.Level).ThenBy(p => p.Uid).Take(50).ToList();
                var w = new WireWriter().Byte(STATELESS_MESSAGE_PROTOCOL).UInt16(RANKING_RESP).Byte(type).Int32(ranked.Count);
                for (int i = 0; i < ranked.Count; i++)
                    w.Int32(i + 1).UInt64(ranked[i].Uid).String8(ranked[i].Name).Int32(ranked[i].Level);
                int mine = ranked.FindIndex(p => p.Uid == s.Uid);
                w.Int32(mine < 0 ? -1 : mine + 1);
                s.Send(w.Frame());
            };
        }

        /// <summary>The family's info (FamilyInfoResponse) to each member online.</summary>
        private void SendFamilyInfo(Family family)
        {
            List<ulong> byLevel = families.OrderByDescending(f => f.Level).ThenBy(f => f.Id).Select(f => (ulong)f.Id).ToList();
            var w = new WireWriter().Byte(STATELESS_MESSAGE_PROTOCOL).UInt16(FAMILY_INFO_RESP)
                .Int32(byLevel.IndexOf((ulong)family.Id) + 1).Int32(family.Id).UInt64(family.Leader)
                .Byte(0).String8(family.Name).Byte((byte)family.Level)
                .Int16((short)family.Members.Count).Int16(FamilyMemberLimit)
                .String8(world.Get(family.Leader).Name).Int32(0).Byte((byte)family.News.Count);
            foreach (string news in family.News) w.String8(news);
            byte[] frame = w.Frame();
            foreach (Session t in sessions.Where(x => family.Members.Contains(x.Uid))) t.Send(frame);
        }
    }
}
