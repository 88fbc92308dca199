using Momo.DebugSupport;
using UnityEngine;

namespace DorroRa
{
    public static class RevisionDataHelper
    {
        /// <summary>
        /// 리비전 정보를 이용하여 현재시간 가져오기
        /// 서버 동기화중에 최악의 경우 리비전 데이터가 초기화되지 않았을 수 있음.
        /// </summary>
        public static long GetSyncDateUnixEpochTime(int syncCategory)
        {
            // Reads the sync time of the revision for the given category as Unix epoch time.
            return Repository.current_revision(syncCategory).sync_date_time;
        }

        /// <summary>
        /// 리비전 정보를 이용하여 현재시간을 업데이트 한다.
        /// </summary>
        public static void SetSyncDateUnixEpochTime(long syncDate, int syncCategory)
        { 
            var revision = Repository.current_revision(syncCategory);

            // Each update bumps the revision value by one before storing the new time, then saves
            // the whole repository.
            revision.revision_value += 1;
            revision.sync_date_time = syncDate;

            Repository.Data.save();
        }
    }
}
