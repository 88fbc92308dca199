/*
 * In-memory data for the diary screen, with no JSON attributes. A chapter has a number, name and
 * toon list, and each toon keeps its chapter number and an availability flag.
 */
using System.Collections.Generic;

namespace DorroRa.UI.Diary
{
    public struct DiaryToonChapterData
    {
        public int ChapterNo;
        public string ChapterName;
        public List<DiaryToonData> ToonDataList;
    }

    public struct DiaryToonData
    {
        public int ToonNo;
        public int ToonID;
        public int ChapterNo;
        public bool IsAvailable;
    }
}
