namespace PbProtocol
{
    /// <summary>
    /// Parking messages: the S2C message codes of the game logic server, and the UI module ids
    /// that carry park and car data.
    /// </summary>
    public enum WareHouseCmdProtoType : uint
    {
        GET_PARKINGLOT_INFO_S2C = 650,
        GET_CARS_INFO_C2S = 651,
        UPDATE_CAR_STORE_SIZE_C2S = 652,

        BUY_NEW_CAR_S2C = 0xA0A01,
        SPEND_MUNNAY_UPDATE_STORE_SIZE_S2C = 0xA0A02,
        UPDATE_SPACE_STATE_S2C = 0xA0A03,
        OTHER_TO_MY_MUNNAY_S2C = 0xA0A04,
        UPGRADE_USE_SPACE_S2C = 0xA0A05,
        CAR_UPGRADE_S2C = 0xA0A06,
        PARKING_GETBUYER_BUYEND_S2C = 0xA0A07,
        OTHER_TO_MY_USE_SPACE_S2C = 0xA0A08,
        UPDATE_OTHER_HEADICON_S2C = 0xA0A09,
        DISPATCHER_CAR_S2C = 0xA0A0A
    }

    /// <summary>
    /// Result byte of a game logic answer.
    /// </summary>
    public enum CommonResult : byte
    {
        SUCCESSFUL = 0
    }
}
