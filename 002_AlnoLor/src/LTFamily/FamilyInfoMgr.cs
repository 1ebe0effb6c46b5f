using System;
using System.Collections.Generic;
using DalsaVan;

namespace LTFamily
{
    /// <summary>
    /// Family data as the server last sent it. The family responses fill the lists in place and
    /// then hand them to whichever screen registered the matching callback.
    /// </summary>
    public class FamilyInfoMgr : Singleton<FamilyInfoMgr>
    {
        public FamilyInfo mFamilyInfo = new FamilyInfo();
        public List<FamilyItem> mFamilyItem = new List<FamilyItem>();
        public List<FamilyMember> mFamilyMember = new List<FamilyMember>();
        public List<FamilyTask> mFamilyTask = new List<FamilyTask>();

        /// <summary>
        /// The player's own prosperity, pushed by the server (UI module 0x327).
        /// </summary>
        public int mLocalPropersity;

        public Action<FamilyInfo> refreshFamilyInfoCallback;
        public Action<List<FamilyMember>> openFamilMemberCallback = delegate { };
        public Action<List<FamilyTask>> openTaskCallback;

        public void RefreshInfo(FamilyInfo info)
        {
            mFamilyInfo = info;
        }
    }
}
