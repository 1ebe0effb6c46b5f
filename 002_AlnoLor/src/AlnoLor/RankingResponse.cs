/*
 * Decodes a ranking reply into the shared RankMgr state. A leading byte picks the RankType, and
 * that case clears and refills the type's list in RankMgr.Instance.mRankList, then updates the
 * matching self-rank object. The contribution and red-pack types first read a count where -1 marks
 * the ranking as closed; then only a time value follows and the old list is kept. A type with no
 * case reads nothing more. Every path, the closed one included, then fires FamilyNetTip's finish
 * callback with 805 and closes the tip.
 */
using System.Collections.Generic;
using LTNet;
using DalsaVan;
using LTFamily;
using LTRanking;

namespace AlnoLor
{
	public class RankingResponse : LTNet.Response
	{	
		/// <summary>
		/// 返回内容
		/// </summary>
		public LTNet.IData content;
		
		public RankingResponse()
		{
		}
		
		public override void Deserialize (LTNet.DataStream reader) 
		{
			// All later reads depend on this value, since each case reads a different record
			// layout from the stream.
			RankType rankType = (RankType)reader.ReadByte();

			switch (rankType)
			{
				case RankType.FAMILYLEVEL:
				{
					List<IRank> rankList = RankMgr.Instance.mRankList[rankType];
					// Clearing before the loop means a reply with count 0 leaves the family list
					// empty rather than still showing the previous entries.
					rankList.Clear();
					
					int rankListCount = reader.ReadInt32();
					// Each family record is read in wire order: rank Int32, name String8, level
					// byte, gongxian Int32, leader String8. Changing this order misaligns every
					// following record.
					for (int i = 0; i < rankListCount; ++i)
					{
						FamilyRank tempRank = new FamilyRank();
						tempRank.type = rankType;
						tempRank.familyRank = reader.ReadInt32();
						tempRank.familyName = reader.ReadString8();
						tempRank.familyLevel = reader.ReadByte();
						tempRank.familygongxian = reader.ReadInt32();
						tempRank.familyLeaderName = reader.ReadString8();

						rankList.Add(tempRank);
					}
					
					int rank = reader.ReadInt32();
					// A negative self rank carries no further fields, so only familyRank is
					// written and the other fields of mSelfFamilyRank keep their previous values.
					// A rank of 0 or more is followed by the same four fields as a list record.
					if (rank < 0)
					{
						RankMgr.Instance.mSelfFamilyRank.familyRank = rank;
					}
					else
					{
						RankMgr.Instance.mSelfFamilyRank.familyRank = rank;
						RankMgr.Instance.mSelfFamilyRank.familyName = reader.ReadString8();
						RankMgr.Instance.mSelfFamilyRank.familyLevel = reader.ReadByte();
						RankMgr.Instance.mSelfFamilyRank.familygongxian = reader.ReadInt32();
						RankMgr.Instance.mSelfFamilyRank.familyLeaderName = reader.ReadString8();
					}
				}
				break;
			case RankType.FARMLEVEL:
				{
					List<IRank> rankList = RankMgr.Instance.mRankList[rankType];
					rankList.Clear();
					
					int rankListCount = reader.ReadInt32();
					for (int i = 0; i < rankListCount; ++i)
					{		
						FarmRank tempRank = new FarmRank();
						tempRank.type = rankType;
						tempRank.playerRank = reader.ReadInt32();
						tempRank.playerId = reader.ReadUInt64();
						tempRank.playerName = reader.ReadString8();
						tempRank.playerLevel = reader.ReadInt32();
						
						rankList.Add(tempRank);
					}
					
					int rank = reader.ReadInt32();
					// Farm replies send only the self rank, with no extra fields whatever its
					// sign.
					RankMgr.Instance.mSelfFarmRank.playerRank = rank;
				}
				break;
			case RankType.FAMILYPERSONCONTRIBUTTION:
				{
					int rankListCount = reader.ReadInt32();
					// Only exactly -1 disables the ranking. For example, a count of 3 reads three
					// records, while any other negative count still clears the list and reads
					// none.
					bool isEnable = (rankListCount == -1 ? false:true);
					RankMgr.Instance.mRankValid[RankType.FAMILYPERSONCONTRIBUTTION].valid = isEnable;
					if (!isEnable)
					{	
						//结算时间
						int time = reader.ReadInt32();
						RankMgr.Instance.mRankValid[RankType.FAMILYPERSONCONTRIBUTTION].time = time;
						// This break leaves the switch, not just the if, so the list is left
						// untouched and execution continues with the FamilyNetTip notification
						// below.
						break;
					}
					List<IRank> rankList = RankMgr.Instance.mRankList[rankType];
					rankList.Clear();
										
					for(int i=0;i<rankListCount;i++)
					{
						FamilyPersonGongxianRank gongxian = new FamilyPersonGongxianRank();
						gongxian.type = rankType;
						gongxian.playerRank = reader.ReadInt32();
						gongxian.playerId = reader.ReadUInt64();
						gongxian.playerName = reader.ReadString8();
						gongxian.playerGongxian = reader.ReadInt32();
						
						rankList.Add(gongxian);
					}
					
					//自身的排名为-1则没有获取到
					int myrank = reader.ReadInt32();
					// For a non-negative rank only the gongxian value follows; the player id and
					// name of mSelfFamilygongxianRank are not sent here and keep whatever they
					// held.
					if(myrank < 0)
					{
						RankMgr.Instance.mSelfFamilygongxianRank.playerRank = myrank;
					}
					else
					{
						FamilyPersonGongxianRank sgongxian = RankMgr.Instance.mSelfFamilygongxianRank;
						sgongxian.playerRank = myrank;
						sgongxian.playerGongxian = reader.ReadInt32();
					}
				}
				break;
			case RankType.FAMILYREDPACK:
				{
					int rankListCount = reader.ReadInt32();
					// Same -1 convention as the contribution case: -1 stores the following time
					// value and skips the list.
					bool isEnable = (rankListCount == -1 ? false:true);
					RankMgr.Instance.mRankValid[RankType.FAMILYREDPACK].valid = isEnable;
					if (!isEnable)
					{	
						//结算时间
						int time = reader.ReadInt32();
						RankMgr.Instance.mRankValid[RankType.FAMILYREDPACK].time = time;
						break;
					}
					
					List<IRank> rankList = RankMgr.Instance.mRankList[rankType];
					rankList.Clear();
					
					for(int i=0;i<rankListCount;i++)
					{
						FamilyPersonRedPackRank redpackInfo = new FamilyPersonRedPackRank();
						redpackInfo.type = rankType;
						redpackInfo.playerRank = reader.ReadInt32();
						redpackInfo.playerId = reader.ReadUInt64();
						redpackInfo.playerName = reader.ReadString8();
						redpackInfo.playerRedPack = reader.ReadInt32();
						
						rankList.Add(redpackInfo);
					}
					
					//自身的排名为-1则没有获取到,id和名字不用处理
					int myrank = reader.ReadInt32();
					if(myrank < 0)
					{
						RankMgr.Instance.mSelfFamilyRedPackRank.playerRank = myrank;
					}
					else
					{
						FamilyPersonRedPackRank sredpackInfo = RankMgr.Instance.mSelfFamilyRedPackRank;
						sredpackInfo.playerRank = myrank;
						sredpackInfo.playerRedPack = reader.ReadInt32();
					}
				}
				break;
			case RankType.MARKETLEVEL:
				{
					List<IRank> rankList = RankMgr.Instance.mRankList[rankType];
					rankList.Clear();
					
					int rankListCount = reader.ReadInt32();
					// Market level records end with marketPrise. When the self rank is
					// non-negative, it is followed by that one Int32 only.
					for (int i = 0; i < rankListCount; ++i)
					{	
						MarketRank rankInfo = new MarketRank();
						rankInfo.type = rankType;
						rankInfo.playerRank = reader.ReadInt32();
						rankInfo.playerId = reader.ReadUInt64();
						rankInfo.playerName = reader.ReadString8();
						rankInfo.marketPrise = reader.ReadInt32();
						
						rankList.Add(rankInfo);
					}
					
					//自身的排名为-1则没有获取到
					int myrank = reader.ReadInt32();
					if(myrank < 0)
					{
						RankMgr.Instance.mSelfMarketRank.playerRank = myrank;
					}
					else
					{
						MarketRank sRankInfo = RankMgr.Instance.mSelfMarketRank;
						sRankInfo.playerRank = myrank;
						sRankInfo.marketPrise = reader.ReadInt32();
					}
				}
				break;
			case RankType.MARKETSELL:
				{
					List<IRank> rankList = RankMgr.Instance.mRankList[rankType];
					rankList.Clear();
					
					// Same layout as the market level case, with marketSell as the last field of
					// each record and of the self entry.
					int rankListCount = reader.ReadInt32();
					for (int i = 0; i < rankListCount; ++i)
					{	
						MarketSellRank rankInfo = new MarketSellRank();
						rankInfo.type = rankType;
						rankInfo.playerRank = reader.ReadInt32();
						rankInfo.playerId = reader.ReadUInt64();
						rankInfo.playerName = reader.ReadString8();
						rankInfo.marketSell = reader.ReadInt32();
						
						rankList.Add(rankInfo);
					}
					
					//自身的排名为-1则没有获取到
					int myrank = reader.ReadInt32();
					if(myrank < 0)
					{
						RankMgr.Instance.mSelfMarketSellRank.playerRank = myrank;
					}
					else
					{
						MarketSellRank sRankInfo = RankMgr.Instance.mSelfMarketSellRank;
						sRankInfo.playerRank = myrank;
						sRankInfo.marketSell = reader.ReadInt32();
					}
				}
				break;
			}

			// Runs for every rank type, including unknown ones and closed rankings. The callback
			// is skipped when there is no tip instance or callback, but Close is always called.
			if (FamilyNetTip.instance != null && FamilyNetTip.instance.finishCallback != null)
			{
				FamilyNetTip.instance.finishCallback(805);
			}
			FamilyNetTip.Close();
		}
	}
}
