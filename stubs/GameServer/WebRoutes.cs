// Stand-in for the game's server (part of stubs/GameServer): the web routes CustomRequest's APIs
// post to. Each answer is {"status":1,"msg":"","data":...}; a refused request has another status.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Server
    {
        private const int FAIL = 0, OK = 1, FRIEND_TO_MAX = 24, WE_FRIEND_FULL = 25, GARAGE_FULL = 86, SHOP_TAKEN = 90, INVITE_PENDING = 94;
        private const int MaxFriends = 50;

        private delegate JsonObject Route(Player me, Dictionary<string, string> f);
        private Dictionary<string, Route> routes;

        private static JsonObject Answer(int status, JsonNode data = null) =>
            new JsonObject { ["status"] = status, ["msg"] = "", ["data"] = data ?? new JsonObject() };

        private static ulong U(Dictionary<string, string> f, string k) => f.TryGetValue(k, out var v) && ulong.TryParse(v, out var u) ? u : 0;
        private static int I(Dictionary<string, string> f, string k) => f.TryGetValue(k, out var v) && int.TryParse(v, out var i) ? i : 0;
        private static long L(Dictionary<string, string> f, string k) => f.TryGetValue(k, out var v) && long.TryParse(v, out var i) ? i : 0;
        private static string S(Dictionary<string, string> f, string k) => f.TryGetValue(k, out var v) ? v : "";

        private JsonObject FriendNew(Player p, string content = "") => new JsonObject
        {
            ["joyId"] = p.Uid, ["gender"] = p.Sex, ["name"] = p.Name, ["icon"] = p.Icon, ["level"] = p.Level,
            ["content"] = content, ["isNpc"] = p.IsNpc, ["birthday"] = p.Birthday, ["freeParkLot"] = ParkState(p)
        };

        /// <summary>The lots' state a friend row shows: 0 no open lot, 1 a free lot, 2 all open lots taken.</summary>
        private static byte ParkState(Player p) =>
            (byte)(!p.Lots.Values.Any(l => l.Unlock) ? 0 : p.Lots.Values.Any(l => l.Unlock && l.Car == null) ? 1 : 2);

        /// <summary>A shift's pay, by its hours and the owner's market level: the percents it adds
        /// to the shop's output (coinUp, spUp) and the worker's coins and points (coin, sp).</summary>
        private static (int coinUp, int spUp, int coin, int sp) ShiftPay(Shift s, Player owner)
        {
            int level = Math.Max(1, owner.Level);
            return (10 * s.Hours, 5 * s.Hours, 20 * s.Hours * level, s.Hours * level);
        }

        /// <summary>A friend request from me to `to`: its status.</summary>
        private static int Invite(Player me, Player to, string content)
        {
            if (to == null || to == me || to.IsNpc || to.Friends.Contains(me.Uid)) return FAIL;
            if (to.Invites.ContainsKey(me.Uid)) return INVITE_PENDING;
            if (me.Friends.Count >= MaxFriends) return FRIEND_TO_MAX;
            if (to.Friends.Count >= MaxFriends) return WE_FRIEND_FULL;
            to.Invites[me.Uid] = content;
            return OK;
        }

        private JsonObject Friends(IEnumerable<Player> list, Func<Player, string> content = null) =>
            new JsonObject { ["friend"] = new JsonArray(list.Select(p => (JsonNode)FriendNew(p, content == null ? "" : content(p))).ToArray()) };

        /// <summary>A shift as the game reads it: its time in minutes, its pay, its worker.</summary>
        private JsonObject WorkJson(Shift s)
        {
            Player w = world.Find(s.Worker);
            var pay = ShiftPay(s, world.Find(s.Owner));
            return new JsonObject
            {
                ["id"] = s.Shop.ToString(), ["time"] = (s.Hours * 60).ToString(), ["coinUp"] = pay.coinUp.ToString(), ["spUp"] = pay.spUp.ToString(),
                ["coin"] = pay.coin.ToString(), ["sp"] = pay.sp.ToString(),
                ["uid"] = s.Worker.ToString(), ["name"] = w.Name, ["face"] = w.Icon, ["level"] = w.Level, ["birthday"] = w.Birthday,
                ["endTime"] = s.EndTime
            };
        }

        private JsonObject CarJson(Car c) => new JsonObject
        {
            ["id"] = c.Id.ToString(), ["level"] = c.Level.ToString(), ["buyTime"] = c.BuyTime, ["use"] = c.ParkedAt != 0,
            ["uid"] = c.ParkedAt == 0 ? "" : c.ParkedAt.ToString(), ["parkTime"] = c.ParkTime,
            ["lotId"] = c.ParkedAt == 0 ? "" : c.LotId.ToString(),
            ["lotLevel"] = c.ParkedAt == 0 ? 0 : world.Find(c.ParkedAt).Lots[c.LotId].Level
        };

        private JsonObject LotJson(Lot l) => new JsonObject
        {
            ["id"] = l.Id, ["level"] = l.Level, ["carId"] = l.Car == null ? -1 : l.Car.Id, ["joyId"] = (long)l.CarOwner,
            ["parkTime"] = l.Car == null ? 0 : l.Car.ParkTime, ["unlock"] = l.Unlock
        };

        private JsonObject Cars(Player me) => new JsonObject
        {
            ["cars"] = new JsonArray(me.Cars.Select(c => (JsonNode)CarJson(c)).ToArray()), ["carCount"] = me.CarCount
        };

        private void SendMail(Player to, string kind, string from, long coin, long? sp = null)
        {
            to.Mails.Add(new Mail { Id = world.NewId(), Title = kind + "|" + from + "|", Coin = coin, Sp = sp, CreateTime = World.Now() });
        }

        /// <summary>The car of `owner` bought at buyTime, taken out of the lot it is parked in (pushed to the lot's owner).</summary>
        private Car Unpark(ulong owner, long buyTime)
        {
            Car car = world.Find(owner)?.Cars.Find(c => c.BuyTime == buyTime);
            if (car == null || car.ParkedAt == 0) return null;
            Player at = world.Find(car.ParkedAt);
            Lot lot = at.Lots[car.LotId];
            lot.Car = null;
            lot.CarOwner = 0;
            car.ParkedAt = 0;
            car.LotId = -1;
            car.ParkTime = 0;
            PushLot(at, lot, owner);
            return car;
        }

        private void AddRoutes()
        {
            routes = new Dictionary<string, Route>
            {
                ["farm/setArchiveNew"] = (me, f) =>
                {
                    JsonNode d = JsonNode.Parse(S(f, "data"));
                    JsonNode role = d["role"];
                    me.Role = role?.DeepClone();
                    // A save without a name or birthday keeps the ones the server knows.
                    me.Name = string.IsNullOrEmpty((string)role?["name"]) ? me.Name : (string)role["name"];
                    me.Level = (int?)role?["level"] ?? me.Level;
                    me.Icon = (int?)role?["icon"] ?? me.Icon;
                    me.Vip = (int?)role?["vip"] ?? me.Vip;
                    me.Sex = (int?)role?["sex"] ?? me.Sex;
                    me.Birthday = string.IsNullOrEmpty((string)role?["birthday"]) ? me.Birthday : (string)role["birthday"];
                    if (d["memory"] != null) me.Memory = d["memory"].DeepClone();
                    return Answer(OK);
                },
                ["farm/getArchive"] = (me, f) =>
                {
                    Player p = world.Find(U(f, "targetId"));
                    if (p == null || p.Memory == null) return Answer(FAIL);
                    return Answer(OK, new JsonObject { ["role"] = p.Role?.DeepClone(), ["memory"] = p.Memory.DeepClone() });
                },
                ["dreammarket/friendList"] = (me, f) => Answer(OK, Friends(me.Friends.Select(world.Find).Prepend(world.Npc(me)))),
                ["dreammarket/friendRecommend"] = (me, f) => Answer(OK, Friends(world.Players.Values
                    .Where(p => p != me && !me.Friends.Contains(p.Uid) && p.Role != null && !p.IsNpc).Take(10))),
                ["dreammarket/friendInvite"] = (me, f) => Answer(OK, Friends(me.Invites.Keys.Select(world.Find), p => me.Invites[p.Uid])),
                ["dreammarket/friendAdd"] = (me, f) => Answer(Invite(me, world.Find(U(f, "fJoyId")), S(f, "content"))),
                ["dreammarket/friendInviteResult"] = (me, f) =>
                {
                    ulong from = U(f, "fJoyId");
                    List<ulong> answered = from == 0 ? me.Invites.Keys.ToList() : me.Invites.Keys.Where(k => k == from).ToList();
                    if (answered.Count == 0) return Answer(FAIL);
                    foreach (ulong uid in answered)
                    {
                        me.Invites.Remove(uid);
                        if (S(f, "type") == "0") continue;
                        if (me.Friends.Count >= MaxFriends) return Answer(FRIEND_TO_MAX);
                        me.Friends.Add(uid);
                        world.Find(uid).Friends.Add(me.Uid);
                    }
                    return Answer(OK);
                },
                ["dreammarket/friendSearch"] = (me, f) =>
                {
                    Player p = world.Find(U(f, "fJoyId"));
                    return p == null || p.Role == null || p.IsNpc ? Answer(FAIL) : Answer(OK, new JsonObject { ["friend"] = FriendNew(p) });
                },
                ["dreammarket/friendVisit"] = (me, f) =>
                {
                    Player p = world.Find(U(f, "fJoyId"));
                    return p == null ? Answer(FAIL) : Answer(OK, new JsonObject { ["role"] = p.Role?.DeepClone(), ["memory"] = p.Memory?.DeepClone() });
                },
                ["dreammarket/friendDel"] = (me, f) =>
                {
                    ulong uid = U(f, "fJoyId");
                    if (!me.Friends.Remove(uid)) return Answer(FAIL);
                    world.Find(uid).Friends.Remove(me.Uid);
                    return Answer(OK);
                },
                ["farm/sendMsgMarket"] = (me, f) =>
                {
                    world.AddChat(S(f, "chat_id"), JsonNode.Parse(S(f, "data")));
                    return Answer(OK);
                },
                ["farm/receiveMsg"] = (me, f) => Answer(OK, new JsonObject
                {
                    ["msg"] = new JsonArray(world.Chat(S(f, "chat_id")).Select(m => m.DeepClone()).ToArray())
                }),
                ["dreammarket/workInfo"] = (me, f) =>
                {
                    ulong owner = U(f, "friendId");
                    var data = new JsonObject
                    {
                        ["works"] = new JsonArray(world.Shifts.Where(s => s.Owner == owner).Select(s => (JsonNode)WorkJson(s)).ToArray()),
                        ["friendId"] = owner.ToString()
                    };
                    Shift mine = world.Shifts.Find(s => s.Worker == me.Uid);
                    if (mine != null)
                    {
                        data["workAward"] = new JsonObject { ["workFriends"] = mine.Owner.ToString(), ["shopId"] = mine.Shop.ToString(), ["workTime"] = mine.EndTime };
                    }
                    return Answer(OK, data);
                },
                ["dreammarket/startWorkFriend"] = (me, f) =>
                {
                    ulong owner = U(f, "friendId");
                    int shop = I(f, "shopId");
                    if (world.Find(owner) == null || world.Shifts.Exists(s => s.Worker == me.Uid))
                        return Answer(FAIL);
                    if (world.Shifts.Exists(s => s.Owner == owner && s.Shop == shop)) return Answer(SHOP_TAKEN);
                    var shift = new Shift { Worker = me.Uid, Owner = owner, Shop = shop, Hours = I(f, "workTime") };
                    shift.EndTime = World.Now() + shift.Hours * 3600L;
                    world.Shifts.Add(shift);
                    return Answer(OK, new JsonObject { ["work"] = WorkJson(shift), ["friendId"] = owner.ToString() });
                },
                ["dreammarket/endWorkFriend"] = (me, f) =>
                {
                    bool self = S(f, "worker") == "1";
                    ulong other = U(f, "friendId");
                    Shift shift = world.Shifts.Find(s => self ? s.Worker == me.Uid && s.Owner == other : s.Owner == me.Uid && s.Worker == other);
                    if (shift == null) return Answer(FAIL);
                    world.Shifts.Remove(shift);
                    Player owner = world.Find(shift.Owner);
                    var pay = ShiftPay(shift, owner);
                    SendMail(world.Find(shift.Worker), "work", owner.Name, pay.coin, pay.sp);
                    owner.ShopWorkCount[shift.Shop] = owner.ShopWorkCount.GetValueOrDefault(shift.Shop) + 1;
                    JsonNode counts;
                    if (self)
                    {
                        var o = new JsonObject();
                        foreach (var kv in owner.ShopWorkCount) o[kv.Key.ToString()] = new JsonObject { ["count"] = kv.Value };
                        counts = o;
                    }
                    else
                    {
                        var a = new JsonArray();
                        for (int i = 0; i <= owner.ShopWorkCount.Keys.Max(); i++) a.Add(owner.ShopWorkCount.GetValueOrDefault(i));
                        counts = a;
                    }
                    return Answer(OK, new JsonObject
                    {
                        ["workUid"] = self ? (JsonNode)shift.Worker.ToString() : (long)shift.Worker,
                        ["workShopId"] = self ? (JsonNode)shift.Shop.ToString() : shift.Shop,
                        ["workedReward"] = new JsonObject { ["shopWorkCount"] = counts }
                    });
                },
                ["dreammarket/getMails"] = (me, f) => Answer(OK, new JsonArray(me.Mails.Select(m => (JsonNode)new JsonObject
                {
                    ["id"] = m.Id, ["title"] = m.Title, ["content"] = "", ["value"] = m.Sp == null ? new JsonObject { ["coin"] = m.Coin } : new JsonObject { ["coin"] = m.Coin, ["sp"] = m.Sp },
                    ["type"] = 0, ["createTime"] = m.CreateTime
                }).ToArray())),
                ["dreammarket/rmMail"] = (me, f) =>
                {
                    var ids = S(f, "mailIds").Split('|');
                    return Answer(me.Mails.RemoveAll(m => ids.Contains(m.Id)) > 0 ? OK : FAIL);
                },
                ["farm/heart"] = (me, f) => Answer(OK, new JsonObject { ["currentTime"] = World.Now() }),
                ["dreammarket/updateMarket"] = (me, f) => { me.Praise = L(f, "market"); return Answer(OK); },
                ["dreammarket/updateMarketMoney"] = (me, f) => { me.Money = L(f, "money"); return Answer(OK); },
                ["dreammarket/rankView"] = (me, f) =>
                {
                    Func<Player, long> score = S(f, "type") == "1" ? p => p.Money : p => p.Praise;
                    List<Player> ranked = world.Players.Values.Where(p => p.Role != null || p == me)
                        .OrderByDescending(score).ThenBy(p => p.Uid).ToList();
                    var list = new JsonArray(ranked.Take(50).Select((p, i) => (JsonNode)new JsonObject
                    {
                        ["rank"] = i + 1, ["score"] = score(p).ToString(), ["name"] = p.Name, ["id"] = p.Uid, ["level"] = p.Level
                    }).ToArray());
                    return Answer(OK, new JsonObject
                    {
                        ["rankList"] = list,
                        ["my_info"] = new JsonObject { ["rank"] = ranked.IndexOf(me) + 1, ["score"] = score(me).ToString() }
                    });
                },
                ["dreammarket/cars"] = (me, f) => Answer(OK, Cars(me)),
                ["dreammarket/buyCar"] = (me, f) =>
                {
                    if (me.Cars.Count >= me.CarCount) return Answer(GARAGE_FULL);
                    long buyTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                    while (me.Cars.Exists(c => c.BuyTime == buyTime)) buyTime++;
                    me.Cars.Add(new Car { Id = I(f, "carId"), BuyTime = buyTime });
                    return Answer(OK, Cars(me));
                },
                ["dreammarket/cellCars"] = (me, f) =>
                {
                    Car car = me.Cars.Find(c => c.BuyTime == L(f, "buyTime") && c.Id == I(f, "carId"));
                    if (car == null || car.ParkedAt != 0) return Answer(FAIL);
                    me.Cars.Remove(car);
                    return Answer(OK, Cars(me));
                },
                ["dreammarket/addCarCountLimit"] = (me, f) => { me.CarCount++; return Answer(OK, new JsonObject { ["carCount"] = me.CarCount }); },
                ["dreammarket/parkLots"] = (me, f) =>
                {
                    Player p = world.Target(me, U(f, "target_uid"));
                    if (p == null) return Answer(FAIL);
                    var cars = new JsonObject();
                    foreach (Lot l in p.Lots.Values.Where(l => l.Car != null))
                    {
                        Player o = world.Find(l.CarOwner);
                        cars[l.CarOwner.ToString() + l.Car.Id + l.Car.ParkTime] = new JsonObject
                        {
                            ["role_name"] = o.Name, ["icon"] = o.Icon, ["id"] = l.Car.Id.ToString(), ["level"] = l.Car.Level.ToString(),
                            ["parkTime"] = l.Car.ParkTime, ["buyTime"] = l.Car.BuyTime
                        };
                    }
                    return Answer(OK, new JsonObject
                    {
                        ["uid"] = p.Uid.ToString(), ["parkingLotList"] = new JsonArray(p.Lots.Values.Select(l => (JsonNode)LotJson(l)).ToArray()), ["cars"] = cars
                    });
                },
                ["dreammarket/parkCar"] = (me, f) =>
                {
                    Player p = world.Target(me, U(f, "target_uid"));
                    Car car = me.Cars.Find(c => c.BuyTime == L(f, "buyTime"));
                    if (p == null || car == null || car.ParkedAt != 0 || !p.Lots.TryGetValue(I(f, "pos"), out Lot lot) || !lot.Unlock || lot.Car != null)
                        return Answer(FAIL);
                    lot.Car = car;
                    lot.CarOwner = me.Uid;
                    car.ParkedAt = p.Uid;
                    car.LotId = lot.Id;
                    car.ParkTime = World.Now();
                    PushLot(p, lot, me.Uid);
                    return Answer(OK, Cars(me));
                },
                ["dreammarket/endPark"] = (me, f) =>
                {
                    ulong at = U(f, "target_uid");
                    if (Unpark(me.Uid, L(f, "buyTime")) == null) return Answer(FAIL);
                    if (at != me.Uid && world.Find(at) is Player owner) SendMail(owner, "park", me.Name, L(f, "num"));
                    return Answer(OK, Cars(me));
                },
                ["dreammarket/pleaseLeaveCar"] = (me, f) =>
                {
                    ulong owner = U(f, "target_uid");
                    if (!me.Lots.TryGetValue(I(f, "pos"), out Lot lot) || lot.CarOwner != owner || lot.Car == null) return Answer(FAIL);
                    Unpark(owner, lot.Car.BuyTime);
                    SendMail(world.Find(owner), "parked", me.Name, L(f, "num"));
                    return Answer(OK);
                },
                ["dreammarket/unLockParkLot"] = (me, f) =>
                {
                    int pos = I(f, "pos");
                    if (me.Lots.TryGetValue(pos, out Lot lot) && lot.Unlock) return Answer(FAIL);
                    me.Lots[pos] = lot = new Lot { Id = pos, Unlock = true };
                    return Answer(OK, new JsonObject { ["parkingLotList"] = new JsonArray(LotJson(lot)) });
                },
                ["dreammarket/upgradeParkLot"] = (me, f) =>
                {
                    if (!me.Lots.TryGetValue(I(f, "pos"), out Lot lot) || !lot.Unlock) return Answer(FAIL);
                    lot.Level++;
                    return Answer(OK, new JsonObject { ["parkingLotList"] = new JsonArray(LotJson(lot)) });
                },
            };
        }
    }
}
