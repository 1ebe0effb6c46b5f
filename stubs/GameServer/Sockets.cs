// Stand-in for the game's server (part of stubs/GameServer): the socket protocol. A message is
// [protocol byte][16-bit message id][16-bit destination][body]; an answer is
// [protocol byte][16-bit message id][body]. Game logic requests (GAME_NETLOGIC) carry a 32-bit
// code and its values and are answered by a "lite" message: result byte, the code, and UI
// module blocks (module 50, a 16-bit UI id, its data). A lot that a car parks in or leaves is
// pushed to the lot owner's sockets (the parking-lots message).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;

namespace GameServer
{
    public class Session
    {
        private readonly TcpClient client;
        private readonly NetworkStream stream;
        public ulong Uid;

        public Session(TcpClient client)
        {
            this.client = client;
            stream = client.GetStream();
        }

        public void Send(byte[] frame)
        {
            try { lock (this) stream.Write(frame, 0, frame.Length); }
            catch (Exception) { Close(); }
        }

        public byte[] Read()
        {
            byte[] head = ReadExactly(4);
            if (head == null) return null;
            return ReadExactly((head[0] << 24) | (head[1] << 16) | (head[2] << 8) | head[3]);
        }

        private byte[] ReadExactly(int n)
        {
            var b = new byte[n];
            for (int got = 0, r; got < n; got += r)
                if ((r = stream.Read(b, got, n - got)) <= 0) return null;
            return b;
        }

        public void Close() => client.Close();
    }

    public partial class Server
    {
        public const byte MESSAGE_PROTOCOL = 1, STATELESS_MESSAGE_PROTOCOL = 2;
        public const ushort LOGIN_GAME = 0x10, GAME_NETLOGIC = 0x20, CHAT = 0xcc, CHAT_BROADCAST = 0xee, WORLD_CHAT_CACHE = 0xef, PARK_LOTS = 0x38;
        // UI module ids of the lite answers.
        public const ushort UI_FRIEND_LIST = 600, UI_AWARD_MSG_NUMS = 680, UI_CHAT_GROUP = 0x2c, UI_BLACKLIST = 0x3d4;

        public delegate void Command(Session s, WireReader r);
        // Game logic commands by code; the family part adds its own in AddFamilyCommands.
        public readonly Dictionary<uint, Command> commands = new Dictionary<uint, Command>();
        private readonly List<Session> sessions = new List<Session>();

        partial void AddFamilyCommands();
        partial void AddRecordCommands();

        private void AcceptLoop()
        {
            while (true)
            {
                TcpClient c;
                try { c = tcp.AcceptTcpClient(); } catch (Exception) { return; }
                var s = new Session(c);
                lock (world) sessions.Add(s);
                new Thread(() => SessionLoop(s)) { IsBackground = true }.Start();
            }
        }

        private void SessionLoop(Session s)
        {
            try
            {
                byte[] frame;
                while ((frame = s.Read()) != null)
                {
                    var r = new WireReader(frame);
                    byte protocol = r.Byte();
                    ushort id = r.UInt16();
                    r.UInt16();
                    lock (world) Handle(s, protocol, id, r);
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            lock (world) sessions.Remove(s);
            s.Close();
        }

        private void Handle(Session s, byte protocol, ushort id, WireReader r)
        {
            CloseSeasons();
            if (protocol == MESSAGE_PROTOCOL && id == LOGIN_GAME)
            {
                ulong uid = r.UInt64();
                r.String16();   // the token: the stand-in knows no accounts to check it against
                bool ok = uid != 0;
                if (ok)
                {
                    s.Uid = uid;
                    world.Get(uid);
                }
                s.Send(new WireWriter().Byte(MESSAGE_PROTOCOL).UInt16(LOGIN_GAME).Byte((byte)(ok ? 0 : 1)).Frame());
                if (ok) LoggedIn(world.Get(uid));
                return;
            }
            if (protocol != STATELESS_MESSAGE_PROTOCOL || s.Uid == 0) return;
            switch (id)
            {
                case GAME_NETLOGIC:
                    uint code = r.UInt32();
                    if (commands.TryGetValue(code, out Command cmd)) cmd(s, r);
                    else s.Send(Lite(code, 1));
                    break;
                case CHAT:
                {
                    ulong to = r.UInt64();
                    r.UInt32();
                    r.UInt32();
                    string msg = r.String16();
                    byte[] frame = new WireWriter().Byte(STATELESS_MESSAGE_PROTOCOL).UInt16(CHAT).Byte(0).String16(msg).Frame();
                    foreach (Session t in sessions.Where(x => x.Uid == to)) t.Send(frame);
                    break;
                }
                case CHAT_BROADCAST:
                {
                    string group = r.String16();
                    string msg = r.String16();
                    world.AddChat(group, System.Text.Json.Nodes.JsonNode.Parse(msg));
                    byte[] frame = new WireWriter().Byte(STATELESS_MESSAGE_PROTOCOL).UInt16(CHAT_BROADCAST).Byte(0).String16(msg).Frame();
                    foreach (Session t in sessions.Where(x => world.Find(x.Uid)?.Group == group)) t.Send(frame);
                    break;
                }
            }
        }

        /// <summary>A lite answer: result, code, then one UI module block per writer.</summary>
        public static byte[] Lite(uint code, byte result, params Action<WireWriter>[] uiModules)
        {
            var w = new WireWriter().Byte(STATELESS_MESSAGE_PROTOCOL).UInt16(GAME_NETLOGIC).Byte(result).UInt32(code).Byte((byte)uiModules.Length);
            foreach (var m in uiModules)
            {
                w.Int16(50);
                m(w);
            }
            return w.Frame();
        }

        /// <summary>A lot that changed, pushed to its owner's sockets and to those of the player whose
        /// car parks in or leaves it (who sees the lot on a visit): the owner, a count of 1, the lot.</summary>
        private void PushLot(Player p, Lot l, ulong carOwner)
        {
            var w = new WireWriter().Byte(STATELESS_MESSAGE_PROTOCOL).UInt16(PARK_LOTS).Int64((long)p.Uid).Byte(1)
                .Int32(l.Id).Int32(l.Level).Byte((byte)(l.Unlock ? 1 : 0)).Int32(l.Car == null ? -1 : l.Car.Id);
            Player o = world.Find(l.CarOwner);
            if (l.Car != null) w.Int64((long)o.Uid).String16(o.Name).Int32(o.Icon).Int32(l.Car.Level).Int64(l.Car.ParkTime * 1000).Int64(l.Car.BuyTime);
            byte[] frame = w.Frame();
            foreach (Session t in sessions.Where(x => x.Uid == p.Uid || x.Uid == carOwner)) t.Send(frame);
        }

        private void AddCommands()
        {
            // Logging in to the game logic server (language, register flag): the chat group, then
            // the group's recent world chat.
            commands[0x1a0207] = (s, r) =>
            {
                Player p = world.Get(s.Uid);
                s.Send(Lite(0x1a0207, 0, w => w.UInt16(UI_CHAT_GROUP).String16(p.Group)));
                var cache = new WireWriter().Byte(STATELESS_MESSAGE_PROTOCOL).UInt16(WORLD_CHAT_CACHE);
                List<System.Text.Json.Nodes.JsonNode> chat = world.Chat(p.Group);
                cache.Byte((byte)chat.Count);
                foreach (var m in chat) cache.String16(m.ToJsonString());
                s.Send(cache.Frame());
            };
            // Entering the server (app id, channel id): asks the game for its market data.
            commands[0x1a0205] = (s, r) => s.Send(Lite(0x1a0209, 0));
            // Verification (level, coins, keys, app id, channel id): the blacklist flag.
            commands[0x1a0201] = (s, r) =>
            {
                world.Get(s.Uid).Level = r.Int16();
                s.Send(Lite(0x1a0201, 0, w => w.UInt16(UI_BLACKLIST).Byte(0)));
            };
            commands[0x10050014] = (s, r) => s.Send(Lite(0x10050014, 0));
            // The market's praise and the player's name.
            commands[0xa072c] = (s, r) =>
            {
                Player p = world.Get(s.Uid);
                p.Praise = r.Int32();
                string name = r.String16();
                if (name != "") p.Name = name;
                s.Send(Lite(0xa072c, 0));
            };
            // The friend list (with the NPC friend), after login (0xA0904) and asked for (0xA0901).
            foreach (uint code in new uint[] { 0xA0904, 0xA0901 })
                commands[code] = (s, r) =>
                {
                    Player me = world.Get(s.Uid);
                    List<Player> friends = me.Friends.Select(world.Find).Prepend(world.Npc(me)).ToList();
                    s.Send(Lite(code, 0, w =>
                    {
                        w.UInt16(UI_FRIEND_LIST).Byte(MaxFriends).Byte((byte)friends.Count);
                        foreach (Player f in friends)
                            w.Int64((long)f.Uid).Byte((byte)f.Sex).String16(f.Name).Int32(f.Icon).Int32(f.Level).Byte((byte)(f.IsNpc ? 1 : 0))
                             .Byte(ParkState(f)).String16(f.Birthday);
                    }));
                };
            // A friend request (uid, message), as the web's friendAdd: result 0 when sent, else its status.
            commands[0xA0903] = (s, r) =>
            {
                int status = Invite(world.Get(s.Uid), world.Find((ulong)r.Int64()), r.String16());
                s.Send(Lite(0xA0903, (byte)(status == OK ? 0 : status)));
            };
            // How many award mails wait.
            commands[0xA0978] = (s, r) => s.Send(Lite(0xA0978, 0, w => w.UInt16(UI_AWARD_MSG_NUMS).Int32(world.Get(s.Uid).Mails.Count)));
            // The gift offer's check (0xA0816): the server's time in the welfare block (UI 0x2ef).
            commands[0xA0816] = (s, r) => s.Send(Lite(0xA0816, 0, w => w.UInt16(0x2ef).Int64(DateTimeOffset.UtcNow.ToUnixTimeSeconds())));
            AddFamilyCommands();
            AddRecordCommands();
        }
    }
}
