/*
 * Shows transport rewards earned from achievements, one at a time. Bind fills in the transport's
 * name, unlock condition and first skill, remembers the matching achievement id and replaces the
 * displayed model with a newly created one. Closing claims that achievement from the game service.
 * While UserManager still has rewards queued, the popup rebinds to the next one instead of
 * closing.
 */
using Momo;
using DorroRa;
using DorroRa.Data;
using DorroRa.UI;
using System.Linq;
using UnityEngine;

public class TransportRewardPopupController : PopupController
{
    [SerializeField]
    UnityEngine.Transform _transportRoot;

    [SerializeField]
    UILabel _transportName;

    [SerializeField]
    UIEmojiLabel _transportSkill;

    [SerializeField]
    UIEmojiLabel _rewardCondition;

    TransportController _transport;

    int _achievementId;

    public bool BindNextReward()
    {
        if (UserManager.Instance.HasReceivedAchievementReward())
        {
            var nextReward = UserManager.Instance.PopAchievementReward();
            Bind(nextReward);
            return true;
        }

        return false;
    }

    public void Bind(ItemId transportId)
    {
        this._transportName.text = Name.TransportName((int)transportId);

        this._rewardCondition.Init();
        this._transportSkill.Init();

        TransportInfo info = GameDataHelper.ToTransportInfo(Config.Game.CarTable.find((int)transportId));
        if (info != null)
        {
            // The first achievement that rewards this transport is the one claimed on close; an
            // empty result gives 0.
            _achievementId = AchievementDataHelper.GetAchievementRewardFor(transportId).FirstOrDefault();
            this._rewardCondition.Text = Name.TransportOpenConditionDesc((int)transportId);

            var buffInfo = info.buffInfos.FirstOrDefault();
            if (buffInfo != null)
            {
                // Only the first buff is described, with its ability value formatted into the
                // skill text template.
                this._transportSkill.Text = string.Format(
                    Name.TransprotSkillDescWithIcon((BuffId)buffInfo.id),
                    GameDataHelper.GetBuffAbilityToInt(buffInfo)
                );
            }
            else
            {
                this._transportSkill.Text = string.Empty;
            }
        }
        else
        {
            _transportSkill.Text = string.Empty;
            _rewardCondition.Text = string.Empty;
        }

        // The previous model is hidden and dropped first. The new one is stored only when the
        // creation callback runs.
        if (_transport != null)
        {
            _transport.gameObject.SetActive(false);
            _transport = null;
        }

        MomoExtension.CreateTransport((int)transportId, (tr) =>
        {
            _transport = tr;
            if (_transport != null)
                _transport.SetMount(true, true);
        }, _transportRoot, "GamePopup");
    }

    public override void OnOpen()
    {
        AudioController.Play("SFX_UI_Get");
    }

    public async override void OnClosePopup()
    {
        // The claim is awaited before the queue is checked, so each close claims the reward
        // currently shown. The popup closes and refreshes the new-transport mark only when no
        // reward is left.
        var result = await Singleton<DorroRa.Service.GameService>.Instance.Request<DorroRa.Service.Contents.ReceiveAchievementReward>("ReceiveAchievementReward", new DorroRa.Service.Contents.ReceiveAchievementReward(){ AchievementId = _achievementId });

        if (!BindNextReward())
        {
            NotiCenter.Instance.Notify(NotiCenter.eNotification.OnUpdateNewTransportMark);
            base.OnClosePopup();
        }
    }
}
