/*
 * Builds and sends generic game-logic requests whose payload is the module message id followed by
 * values encoded from a format string with one character per value. Values given to the
 * constructor are written first, then any added by Append, each through WriteValue. The static
 * Send overloads build and send in one call. SendWithReconnect checks reachability, shows the
 * family network tip and goes through SocketManager.TrySend and FamilyHelper.SendMsg, reporting
 * back through success and timeout callbacks.
 */
namespace AlnoLor
{
    using LTFamily;
    using LTNet;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class FmRequest : RequestStless
    {
        /// <summary>
        /// Type characters collected by Append, one for each entry in appendValues, so the two grow
        /// in step.
        /// </summary>
        private string appendFormat = string.Empty;
        private List<object> appendValues;
        private string format = string.Empty;
        private uint m_moduleMsgID;
        private object[] values;

        public FmRequest(uint msgID)
        {
            this.m_moduleMsgID = msgID;
        }

        /// <summary>
        /// _values is kept as given, so its length must equal the length of _format or Serialize
        /// writes no values.
        /// </summary>
        public FmRequest(uint msgID, string _format, params object[] _values)
        {
            this.m_moduleMsgID = msgID;
            this.format = _format;
            this.values = _values;
        }

        /// <summary>
        /// Adds one typed value after the constructor values; the list is created on first use, so
        /// a request with no appends leaves appendValues null and Serialize skips that part.
        /// </summary>
        public void Append(char type, object value)
        {
            if (this.appendValues == null)
            {
                this.appendValues = new List<object>();
            }
            this.appendFormat = this.appendFormat + type;
            this.appendValues.Add(value);
        }

        public override void Serialize(DataStream writer)
        {
            base.Serialize(writer);
            writer.WriteUInt32(this.m_moduleMsgID);
            if (this.values != null)
            {
                // On a length mismatch Serialize returns after the header and module id, so
                // neither these values nor any appended ones are written.
                int length = this.format.Length;
                if (length != this.values.Length)
                {
                    return;
                }
                for (int i = 0; i < length; i++)
                {
                    this.WriteValue(writer, this.format[i], this.values[i]);
                }
            }
            if (this.appendValues != null)
            {
                int count = this.appendFormat.Length;
                if ((this.appendValues == null) || (count != this.appendValues.Count))
                {
                    return;
                }
                for (int j = 0; j < count; j++)
                {
                    this.WriteValue(writer, this.appendFormat[j], this.appendValues[j]);
                }
            }
        }

        public void Send()
        {
            base.Send(NetworkManager.Connector);
        }

        public static void Send(uint msgID)
        {
            new FmRequest(msgID).Send();
        }

        public static void Send(uint msgID, string _format, params object[] _values)
        {
            new FmRequest(msgID, _format, _values).Send();
        }

        /// <summary>
        /// A responProto of zero or less accepts any response id, while a positive one fires
        /// successCallback only on a matching id; format and values are passed on to
        /// FamilyHelper.SendMsg.
        /// </summary>
        public static void SendWithReconnect(uint sendProto, int responProto, Action<int> successCallback, Action timeOutCallback = null, string format = "", params object[] values)
        {
            // With no network nothing is sent: the GNotice15 tip is shown, the failure is logged
            // and timeOutCallback runs at once.
            if (UnityEngine.Application.internetReachability == NetworkReachability.NotReachable)
            {
                FamilyNetTip.ShowTip(true, LanguageConfManager.Instance.GetLanguageStrByKey("GNotice15"));
                LtLog.Info("socket", "连接服务器失败，请稍后重试");
                if (timeOutCallback != null)
                {
                    timeOutCallback();
                }
            }
            else
            {
                // The waiting tip opens for every request except message 0xa0951 in MarketHud
                // visit mode, and the same exception suppresses the timeout tip below.
                if (!MarketHud.isVisitMode || (sendProto != 0xa0951))
                {
                    FamilyNetTip.Open();
                }
                // After five seconds, a socketState still equal to 1 is set back to 0.
                FamilyBackgroundMgr.WaitTime(5f, delegate {
                    if (SocketManager.socketState == 1)
                    {
                        SocketManager.socketState = 0;
                    }
                });
                SocketManager.Instance.TrySend(delegate (string result) {
                    // An empty result string means the socket is ready; any other string is
                    // treated as an error message and shown as is.
                    if (result == string.Empty)
                    {
                        FamilyNetTip.Close();
                        FamilyHelper.SendMsg(sendProto, delegate (int protocalId) {
                            // For example, with responProto 0 any response closes the tip and
                            // calls successCallback, but with responProto 5 a response id of 6 is
                            // ignored.
                            if ((responProto <= 0) || (protocalId == responProto))
                            {
                                FamilyNetTip.Close();
                                if (successCallback != null)
                                {
                                    successCallback(protocalId);
                                }
                            }
                        }, delegate {
                            // On timeout the caller is told first, then the socket is disconnected
                            // before the tip is shown.
                            if (timeOutCallback != null)
                            {
                                timeOutCallback();
                            }
                            SocketManager.Instance.Disconnect();
                            if (!MarketHud.isVisitMode || (sendProto != 0xa0951))
                            {
                                FamilyNetTip.ShowTip(true, LanguageConfManager.Instance.GetLanguageStrByKey("GNotice15"));
                            }
                        }, format, values);
                    }
                    else
                    {
                        if (timeOutCallback != null)
                        {
                            timeOutCallback();
                        }
                        SocketManager.Instance.Disconnect();
                        FamilyNetTip.ShowTip(true, result);
                        LtLog.Info("socket", result);
                    }
                });
            }
        }

        protected override void SetMessageId()
        {
            this.mMessageId = NetProtocols.GAME_NETLOGIC_REQ;
        }

        protected override void SetProtocol()
        {
            this.mProtocol = NetProtocols.STATELESS_MESSAGE_PROTOCOL;
        }

        protected override void SetServerInstance()
        {
            this.mModId = LTNet.RequestStless.sModId;
        }

        /// <summary>
        /// Encodes one value by its format character; a character outside the cases below writes
        /// nothing, so that value is dropped without an error.
        /// </summary>
        private void WriteValue(DataStream writer, char token, object value)
        {
            switch (token)
            {
                // A byte array is written as a UInt32 length followed by its raw bytes; null
                // becomes a length of 0 with no data.
                case 'a':
                {
                    int num = 0;
                    if (value == null)
                    {
                        writer.WriteUInt32(Convert.ToUInt32(num));
                        return;
                    }
                    byte[] buffer = (byte[]) value;
                    num = buffer.Length;
                    writer.WriteUInt32(Convert.ToUInt32(num));
                    writer.WriteRaw(buffer);
                    return;
                }
                // Values above 0 go out as a byte and the rest as a signed byte, so 200 is written
                // as byte 200 and -3 as sbyte -3; Convert.ToByte throws OverflowException above
                // 255.
                case 'b':
                {
                    if (Convert.ToInt32(value) > 0)
                    {
                        writer.WriteByte(Convert.ToByte(value));
                    }
                    else
                    {
                        sbyte num2 = Convert.ToSByte(value);
                        writer.WriteSByte(num2);
                    }
                    return;
                }
                case 'f':
                    writer.WriteFloat(Convert.ToSingle(value));
                    return;

                case 'h':
                    writer.WriteInt16(Convert.ToInt16(value));
                    return;

                case 'i':
                    writer.WriteInt32(Convert.ToInt32(value));
                    return;

                case 'l':
                    writer.WriteInt64(Convert.ToInt64(value));
                    return;

                case 's':
                    writer.WriteString8((string) value);
                    return;

                case 'u':
                    writer.WriteUInt64(Convert.ToUInt64(value));
                    return;

                case 'w':
                    writer.WriteString16((string) value);
                    return;

                default:
                    return;
            }
        }

        public uint ModuleMsgID
        {
            get
            {
                return this.m_moduleMsgID;
            }
        }
    }
}
