/*
 * A skill gauge charger that adds one point whenever a block of its selected category breaks.
 * Initialize looks up the first buff of the user's mounted transport and stops early if there is
 * none, before the break listener is registered. When a buff exists, it sets the category to
 * Category.None and registers the listener once per instance.
 */
using System.Linq;
using DorroRa.Data;
using DorroRa.InGame;
using UnityEngine;

namespace Momo
{
    public class RandomBlockSkillGauge : SkillGaugeCharger
    {
        public RandomBlockSkillGauge() : base()
        {
        }

        /// <summary>
        /// Guards against registering OnBlockBreaked again when Initialize runs more than once on
        /// the same instance.
        /// </summary>
        private bool isReceiverRegiste = false;

        // 스킬 게이지를 올리는 특정 블록 catagory   선정
        private Category selectedCategory = Category.None;
        public override Category SelectedBlockColor
        {
            get { return this.selectedCategory; }
        }

        public override void Initialize(SkillFunction skillFunction)
        {
            base.Initialize(skillFunction);

            #region block type randomize
            DorroRa.Data.BuffInfo buff = DorroRa.GameDataHelper.ToTransportInfo(Singleton<UserManager>.Instance.GetMountTransportData())?.buffInfos.FirstOrDefault();
            if (buff == null)
                return;

            this.selectedCategory = Category.None;
            Logger.Log(string.Format("[SkillGaugeCharger]Initialize - {0}", this.selectedCategory));
            #endregion

            if(!isReceiverRegiste)
            {
                NotiCenter.Instance.RegisterReceiver(NotiCenter.eNotification.OnBlockBreaked,OnBlockBreaked) ;
                isReceiverRegiste = true;
            }

        }



        /// <summary>
        /// 스킬 차지를 명령할 수 있는 블록으로 선정되어 파괴된 경우
        /// </summary>
        public void OnBlockBreaked(NotiCenter.eNotification notiType, object[] arguments)
        {
            // block 관련 정보가 category로 넘어온다.
            Category blockCategory = (Category)arguments[0];
            // Only breaks whose first argument casts to the selected category count. With the
            // category set to Category.None, only breaks reported as None fill the gauge.
            if (blockCategory != this.selectedCategory)
                return;

            FillGauge(1);
        }
    }
}
