/*
 * Holds one shared, lazily created store of chapter and constellation records. LoadData builds
 * each list once and calls its Read, and every other member goes through those lists, so LoadData
 * must run first. New records get the current highest id plus one, but they are only stored once
 * passed to a Set method, which also calls the list's Write.
 */
using System;
using System.Linq;

namespace DorroRa.Data
{
    public class ChapterDataManager
    {
        /// <summary>
        /// Created on the first read of Instance and kept for the rest of the program.
        /// </summary>
        static ChapterDataManager s_instance;

        public static ChapterDataManager Instance
        {
            get
            {
                if (null == s_instance)
                {
                    s_instance = new ChapterDataManager();
                }
                return s_instance;
            }
        }

        public int LastChapterId
        {
            get
            {
                // The cast to int? makes Max return null on an empty list instead of throwing, so
                // with no chapters this yields 0; ids 1, 3 and 7 yield 7.
                var maxNo = _chapterInfoList.GetChapterInfoDataList().Values.Select(i => (int?)i.ChapterId).Max();
                return maxNo.HasValue ? maxNo.Value : 0;
            }
        }

        public int ChapterInfoCount => _chapterInfoList.GetChapterInfoDataList().Count;

        ChapterInfoDataList _chapterInfoList;

        public int LastConstellationId
        {
            get
            {
                var maxNo = _constellationInfoList.GetConstellationInfoDataList().Values.Select(i => (int?)i._constellationId).Max();
                return maxNo.HasValue ? maxNo.Value : 0;
            }
        }

        public int ConstellationInfoCount => _constellationInfoList.GetConstellationInfoDataList().Count;

        ConstellationInfoDataList _constellationInfoList;

        /// <summary>
        /// Private, so Instance is the only way to get an object.
        /// </summary>
        ChapterDataManager()
        {
        }

        public void LoadData()
        {
            // Each list is built and read only while its field is null, so repeated LoadData calls
            // keep the loaded lists.
            if (null == _chapterInfoList)
            {
                _chapterInfoList = new ChapterInfoDataList();
                _chapterInfoList.Read();
            }

            if (null == _constellationInfoList)
            {
                _constellationInfoList = new ConstellationInfoDataList();
                _constellationInfoList.Read();
            }
        }

        public ConstellationInfoData NewConstellationInfo()
        {
            // With constellation ids 4 and 9 this gives 10, and with none it gives 1; the record
            // is not added to the list here.
            return new ConstellationInfoData(LastConstellationId + 1);
        }

        public void SetConstellationInfo(ConstellationInfoData constellationInfo)
        {
            _constellationInfoList.SetConstellationInfoData(constellationInfo);
            _constellationInfoList.Write();
        }

        public ConstellationInfoData GetConstellationInfo(int index)
        {
            ConstellationInfoData con = null;
            _constellationInfoList.GetConstellationInfoData(index, out con);

            return con;
        }

        public void SwapConstellationInfo(int idx0, int idx1)
        {
            _constellationInfoList.SwapConstellationInfoData(idx0, idx1);
        }

        public void DeleteConstellationInfo(int index)
        {
            _constellationInfoList.DeleteConstellation(index);
        }


        public ChapterInfoData NewChapterInfo()
        {
            return new ChapterInfoData(LastChapterId + 1);
        }

        public void SetChapterInfo(ChapterInfoData chapterInfo)
        {
            // A null argument skips the update but Write still runs.
            if (null != chapterInfo)
            {
                _chapterInfoList.SetChapterInfoData(chapterInfo);
            }
            _chapterInfoList.Write();
        }

        public ChapterInfoData GetChapterInfo(int chapterNo)
        {
            ChapterInfoData chapter = null;
            _chapterInfoList.GetChapterInfoData(chapterNo, out chapter);
            
            return chapter;
        }

        public ChapterInfoData GetChapterInfo(Predicate<ChapterInfoData> predicate = null)
        {
            // With no predicate nothing matches and null is returned.
            if (null == predicate) { return null; }

            // Returns the first match in the order the list's Values enumerate, or null if none
            // matches.
            foreach (var chapterInfo in _chapterInfoList.GetChapterInfoDataList().Values)
            {
                if (predicate(chapterInfo))
                {
                    return chapterInfo;
                }
            }
            return null;
        }

        /// <summary>
        /// Unlike the Set methods, swapping and deleting here don't call Write.
        /// </summary>
        public void SwapChapterInfo(int idx0, int idx1)
        {
            _chapterInfoList.SwapChapterInfoData(idx0, idx1);
        }

        public void DeleteChapterInfo(int index)
        {
            _chapterInfoList.DeleteChapter(index);
        }


    }
}
