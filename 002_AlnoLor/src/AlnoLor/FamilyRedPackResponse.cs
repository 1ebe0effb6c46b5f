/*
 * Parses one red packet's details, and the roles that have claimed it, into the FamilyRedPack held
 * by FamilyChatScript, reusing its role list. It then signals FamilyNetTip's finish callback with
 * 0x326. It does not call the base Deserialize and dereferences FamilyChatScript.instance, so that
 * script must exist.
 */
namespace AlnoLor
{
    using LTNet;
    using LTFamily;

    using System.Collections.Generic;

    public class FamilyRedPackResponse : Response
    {
        public IData content;

        public override void Deserialize(DataStream reader)
        {
            FamilyRedPack mRedPacketInfo = FamilyChatScript.instance.mRedPacketInfo;
            if (mRedPacketInfo.redRoles == null)
            {
                mRedPacketInfo.redRoles = new List<FamilyRedRole>();
            }
            else
            {
                mRedPacketInfo.redRoles.Clear();
            }
            mRedPacketInfo.type = reader.ReadByte();
            mRedPacketInfo.joyId = reader.ReadUInt64();
            mRedPacketInfo.name = reader.ReadString8();
            mRedPacketInfo.headIcon = reader.ReadInt32();
            mRedPacketInfo.maxNum = reader.ReadByte();
            mRedPacketInfo.maxGold = reader.ReadInt32();
            // The claimed count is also the loop bound, so it tells how many role records follow.
            mRedPacketInfo.curLingqu = reader.ReadByte();
            for (int i = 0; i < mRedPacketInfo.curLingqu; i++)
            {
                FamilyRedRole item = new FamilyRedRole();
                item.joyId = reader.ReadUInt64();
                item.name = reader.ReadString8();
                item.faceIcon = reader.ReadInt32();
                // Each role's gold is a single byte, while the packet's maxGold is an Int32.
                item.gold = reader.ReadByte();
                mRedPacketInfo.redRoles.Add(item);
            }
            if (FamilyNetTip.instance != null && FamilyNetTip.instance.finishCallback != null)
            {
                FamilyNetTip.instance.finishCallback(0x326);
            }
        }
    }
}
