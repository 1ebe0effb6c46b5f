// Stand-in for the game's server (part of stubs/GameServer): the player's record at login (the
// last cloud save, name, level, icon, ...), the login statistics, pushed notices (the
// platform-message push: sender, receiver, type, content) and the ranking seasons. The daily
// turnover ranking closes when the day changes, the market ranking when the week does (UTC); each
// ranked player gets a rank notice "type|rank", pushed at once or at the next login.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace GameServer
{
    public partial class Server
    {
        public const ushort FM_MESSAGE = 0x50;
        public const ushort UI_MARKET_RECORD = 0x3ca;
        public const byte MSG_TYPE_RANK = 11;
        public const int RANK_MARKETLEVEL = 4, RANK_MARKETSELL = 5;

        /// <summary>The server's clock (UTC), which the seasons follow.</summary>
        public Func<DateTime> Clock = () => DateTime.UtcNow;

        private DateTime seasonDay;
        private readonly Dictionary<ulong, List<string>> notices = new Dictionary<ulong, List<string>>();

        partial void AddRecordCommands()
        {
            // The player's record: its last cloud save (zlib-compressed, as the phone keeps it)
            // and role, or a length of -1 when the server has no save of it.
            commands[0xa0971] = (s, r) =>
            {
                Player p = world.Find((ulong)r.Int64());
                s.Send(Lite(0xa0971, 0, w =>
                {
                    w.UInt16(UI_MARKET_RECORD);
                    if (p == null || p.Memory == null)
                    {
                        w.Int32(-1);
                        return;
                    }
                    byte[] record = Compress(p.Memory.ToJsonString());
                    w.Int32(record.Length).Raw(record).String16(p.Name).Int16((short)p.Level).Int32(p.Icon).Byte((byte)p.Vip)
                     .Byte((byte)p.Sex).String16(p.Birthday).String16(p.Uid.ToString()).Int32(0).Int32(p.Sex);
                }));
            };
            // The login statistics (what the market holds) and the currencies: received.
            commands[0xb0996] = (s, r) => s.Send(Lite(0xb0996, 0));
            commands[0xa0731] = (s, r) => s.Send(Lite(0xa0731, 0));
        }

        /// <summary>A player logs in: one the server has no name for gets a guest's name, then its waiting notices.</summary>
        private void LoggedIn(Player p)
        {
            if (p.Name == "") p.Name = "Guest" + (p.Uid % 1000000).ToString("D6");
            PushNotices(p.Uid);
        }

        private static byte[] Compress(string text)
        {
            var ms = new MemoryStream();
            using (var z = new ZLibStream(ms, CompressionLevel.Optimal)) z.Write(Encoding.UTF8.GetBytes(text));
            return ms.ToArray();
        }

        /// <summary>Closes the seasons that ended since the last request: the day's turnover
        /// ranking (reset for the new day) and, on a new week, the market ranking.</summary>
        private void CloseSeasons()
        {
            DateTime today = Clock().Date;
            if (seasonDay == default) seasonDay = today;
            if (today == seasonDay) return;
            List<Player> ranked = world.Players.Values.Where(p => p.Role != null).ToList();
            Notify(RANK_MARKETSELL, ranked.Where(p => p.Money > 0).OrderByDescending(p => p.Money).ThenBy(p => p.Uid));
            if (ISOWeek.GetYear(today) * 100 + ISOWeek.GetWeekOfYear(today) != ISOWeek.GetYear(seasonDay) * 100 + ISOWeek.GetWeekOfYear(seasonDay))
                Notify(RANK_MARKETLEVEL, ranked.OrderByDescending(p => p.Praise).ThenBy(p => p.Uid));
            foreach (Player p in world.Players.Values) p.Money = 0;
            seasonDay = today;
        }

        private void Notify(int rankType, IEnumerable<Player> ranking)
        {
            int rank = 0;
            foreach (Player p in ranking)
            {
                if (!notices.TryGetValue(p.Uid, out var list)) notices[p.Uid] = list = new List<string>();
                list.Add(rankType + "|" + ++rank);
                PushNotices(p.Uid);
            }
        }

        /// <summary>The player's waiting notices, to its sockets; kept while it has none.</summary>
        private void PushNotices(ulong uid)
        {
            if (!notices.TryGetValue(uid, out var list) || !sessions.Any(x => x.Uid == uid)) return;
            foreach (string content in list)
            {
                byte[] frame = new WireWriter().Byte(STATELESS_MESSAGE_PROTOCOL).UInt16(FM_MESSAGE).Byte(0)
                    .UInt64(0).UInt64(uid).Byte(MSG_TYPE_RANK).String16(content).Frame();
                foreach (Session t in sessions.Where(x => x.Uid == uid)) t.Send(frame);
            }
            notices.Remove(uid);
        }
    }
}
