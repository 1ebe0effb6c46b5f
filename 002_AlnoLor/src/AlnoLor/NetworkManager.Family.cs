using LTNet;
using LTNet.NetMessages;

namespace AlnoLor
{
    public partial class NetworkManager
    {
        static partial void RegisterFamily(MessageFactory messages)
        {
            byte p = NetProtocols.STATELESS_MESSAGE_PROTOCOL;
            messages.Register<FamilyChatResponse>(p, FAMILY_CHAT_RESP);
            messages.Register<FamilyCreationResponse>(p, FAMILY_CREATION_RESP);
            messages.Register<FamilyGetListResponse>(p, FAMILY_LIST_RESP);
            messages.Register<FamilyHintResponse>(p, FAMILY_HINT_RESP);
            messages.Register<FamilyInfoResponse>(p, FAMILY_INFO_RESP);
            messages.Register<FamilyMemberInfoResponse>(p, FAMILY_MEMBER_RESP);
            messages.Register<FamilyRedPackResponse>(p, FAMILY_REDPACK_RESP);
            messages.Register<FamilyTaskResponse>(p, FAMILY_TASK_RESP);
            messages.Register<MarketParkLotsResponse>(p, PARK_LOTS_RESP);
            messages.Register<RankingResponse>(p, RANKING_RESP);
        }
    }
}
