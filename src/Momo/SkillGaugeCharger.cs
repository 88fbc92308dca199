/*
 * Tracks a skill charge gauge. Initialize links a skill function and resets the charge, and
 * FillGauge adds charge capped at the maximum. ActivateSkillIfGaugeIsFulled plays the skill when
 * the gauge is full and empties it if the play succeeds. One subscriber set through Subscribe is
 * told each new value, and mission clear or fail notifications block further activation.
 */
using System;
using DorroRa;


namespace Momo
{
	public class SkillGaugeCharger
	{
		/// <summary>
		/// Reads maxGauge, which is created in Initialize.
		/// </summary>
		public int MaxGuageValue
		{
			get { return maxGauge.Value; }
		}

		public virtual Category SelectedBlockColor
		{
			get { return Category.None; }
		}

		private static readonly int DEFAULT_MAX_GAUGE_VALUE = 10;

		private SecInt maxGauge;
		protected SecInt currentGauge;

		private SkillFunction linkedSkillFunction;
		private bool gameFinished;

        private Action<int> onGaugeChanged;

        public SkillGaugeCharger()
        {
        }

		public void EmptyGauge()
		{
			currentGauge.Value = 0;
		}

		/// <summary>
		/// False before Initialize; afterwards compares the current charge with the maximum.
		/// </summary>
		public bool SkillGaugeFulled {
			get{
				if (linkedSkillFunction == null) {
					return false;
				}

                return currentGauge >= maxGauge;
			}
		}

		/// <summary>
		/// Ignored before Initialize. Otherwise it replaces any earlier subscriber and reports the
		/// current value at once.
		/// </summary>
		public void Subscribe(Action<int> onGaugeChanged)
		{
			if (linkedSkillFunction == null) {
				return;
			}

			this.onGaugeChanged = onGaugeChanged;
			this.onGaugeChanged(currentGauge.Value);
		}

		public void SetGaugeMax(int maxGaugeValue)
		{
			Logger.Log("[SkillgaugeCharger]Max gauge value changed - " + maxGaugeValue);

			maxGauge.Value = maxGaugeValue;
		}

		public virtual void Initialize(SkillFunction skillFunction)
		{
			// Gauges and notification receivers are set up only on the first call, so later calls
			// keep the maximum and do not register again. Every call resets the charge to 0.
			if (linkedSkillFunction == null) {
				maxGauge = new SecInt(DEFAULT_MAX_GAUGE_VALUE);
				currentGauge = new SecInt(0);

				NotiCenter.Instance.RegisterReceiver (NotiCenter.eNotification.OnMissionClear, delegate() {
					gameFinished = true;
				});

				NotiCenter.Instance.RegisterReceiver (NotiCenter.eNotification.OnMissionFail, delegate() {
					gameFinished = true;
				});
			}

			currentGauge.Value = 0;

			linkedSkillFunction = skillFunction;
			Logger.Log(string.Format("[SkillGaugeCharger]Initializer - {0}({1})", linkedSkillFunction.GetType(), linkedSkillFunction.TargetCount));
		}

		public virtual void ActivateSkillIfGaugeIsFulled()
		{
            if (!gameFinished && currentGauge >= maxGauge)
            {
				Logger.Log("[SkillGaugeCharger]Skill Activated - " + linkedSkillFunction.GetType().ToString());

				// The gauge is emptied only when Play reports success; otherwise it stays full and
				// a later call can retry.
				if (linkedSkillFunction.Play()) {
                    currentGauge.Value = 0;

					if (onGaugeChanged != null) {
						onGaugeChanged (0);
					}
				}
			}
		}

		/// <summary>
		/// Clamps to the maximum and notifies before storing. Example: 8 plus 5 with a maximum of
		/// 10 reports and stores 10.
		/// </summary>
		protected void FillGauge (int valueToAdd) {
			int gaugeValue = currentGauge.Value + valueToAdd;

            if (gaugeValue > maxGauge)
            {
                gaugeValue = maxGauge;
            }

			if (onGaugeChanged != null) {
				onGaugeChanged (gaugeValue);
			}

			currentGauge.Value = gaugeValue;
		}
	}
}
