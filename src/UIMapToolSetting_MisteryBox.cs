/*
 * Editor panel that binds seventeen text inputs to per-type mystery-box values held in the stage's
 * Data. Typed values go in through OnSubmitMisteryBox, either on a single input's submit or all at
 * once through SubmitAll. Preset choices come from OnChangeMisteryPreset, which either zeroes
 * every value or applies one of the static tables, then reads all values back into the inputs.
 * Init must run first: without it no submit handler is bound, and with no stage every write is
 * dropped and every read returns -1.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using static Jewel;

public class UIMapToolSetting_MisteryBox : MonoBehaviour
{
	/// <summary>
	/// Fixed weight tables selected by preset index, and each table's values add up to 10000. Types
	/// missing from a table are left for stage.Data.SetMisteryBoxPreset to handle.
	/// </summary>
	private static Dictionary<EMisteryBox, int>[] _misteryBoxPreset = new Dictionary<EMisteryBox, int>[4]
	{
		new Dictionary<EMisteryBox, int>{
			{ EMisteryBox.RocketAsc, 1000 },
			{ EMisteryBox.RocketDsc, 1000 },
			{ EMisteryBox.RocketVrt, 1000 },
			{ EMisteryBox.TargetBall, 1000 },
			{ EMisteryBox.BoomBall, 1000 },
			{ EMisteryBox.RainbowBall, 1000 },
			{ EMisteryBox.Stone1, 1000 },
			{ EMisteryBox.Ice1, 1000 },
			{ EMisteryBox.Lava, 1000 },
			{ EMisteryBox.Tornado, 1000 },
		},
		new Dictionary<EMisteryBox, int>{
			{ EMisteryBox.TargetBall, 10000 },
		},
		new Dictionary<EMisteryBox, int>{
			{ EMisteryBox.RocketAsc, 1500 },
			{ EMisteryBox.RocketDsc, 1500 },
			{ EMisteryBox.RocketVrt, 1500 },
			{ EMisteryBox.BoomBall, 1500 },
			{ EMisteryBox.TargetBall, 1500 },
			{ EMisteryBox.Tornado, 2500 },
		},
		new Dictionary<EMisteryBox, int>{
			{ EMisteryBox.RocketAsc, 1900 },
			{ EMisteryBox.RocketDsc, 1900 },
			{ EMisteryBox.RocketVrt, 1900 },
			{ EMisteryBox.TargetBall, 2000 },
			{ EMisteryBox.BoomBall, 2000 },
			{ EMisteryBox.RainbowBall, 300 },
		},
	};

	public UIInput		_inputMisteryRocketVrt;
	public UIInput		_inputMisteryRocketAsc;
	public UIInput		_inputMisteryRocketDsc;
	public UIInput		_inputMisteryTargetBall;
	public UIInput		_inputMisteryBoomBall;
	public UIInput		_inputMisteryRainbowBall;
	public UIInput		_inputMisteryTornado;
	public UIInput		_inputMisteryLava;
	public UIInput		_inputMisteryIce1;
	public UIInput		_inputMisteryIce2;
	public UIInput		_inputMisteryIce3;
	public UIInput		_inputMisteryIce4;
	public UIInput		_inputMisteryStone1;
	public UIInput		_inputMisteryStone2;
	public UIInput		_inputMisteryStone3;
	public UIInput		_inputMisteryStone4;
	public UIInput		_inputMisteryStone5;

	private Stage stage;

	/// <summary>
	/// EventDelegate.Set replaces any earlier submit handler, so calling Init again rebinds without
	/// stacking handlers.
	/// </summary>
	public void Init( Stage _stage )
	{
		stage = _stage;

		EventDelegate.Set( _inputMisteryRocketVrt.onSubmit, () => OnSubmitMisteryBox( _inputMisteryRocketVrt.value, EMisteryBox.RocketVrt ) );
		EventDelegate.Set( _inputMisteryRocketAsc.onSubmit, () => OnSubmitMisteryBox( _inputMisteryRocketAsc.value, EMisteryBox.RocketAsc ) );
		EventDelegate.Set( _inputMisteryRocketDsc.onSubmit, () => OnSubmitMisteryBox( _inputMisteryRocketDsc.value, EMisteryBox.RocketDsc ) );
		EventDelegate.Set( _inputMisteryTargetBall.onSubmit, () => OnSubmitMisteryBox( _inputMisteryTargetBall.value, EMisteryBox.TargetBall ) );
		EventDelegate.Set( _inputMisteryBoomBall.onSubmit, () => OnSubmitMisteryBox( _inputMisteryBoomBall.value, EMisteryBox.BoomBall ) );
		EventDelegate.Set( _inputMisteryRainbowBall.onSubmit, () => OnSubmitMisteryBox( _inputMisteryRainbowBall.value, EMisteryBox.RainbowBall ) );
		EventDelegate.Set( _inputMisteryTornado.onSubmit, () => OnSubmitMisteryBox( _inputMisteryTornado.value, EMisteryBox.Tornado ) );
		EventDelegate.Set( _inputMisteryLava.onSubmit, () => OnSubmitMisteryBox( _inputMisteryLava.value, EMisteryBox.Lava ) );
		EventDelegate.Set( _inputMisteryIce1.onSubmit, () => OnSubmitMisteryBox( _inputMisteryIce1.value, EMisteryBox.Ice1 ) );
		EventDelegate.Set( _inputMisteryIce2.onSubmit, () => OnSubmitMisteryBox( _inputMisteryIce2.value, EMisteryBox.Ice2 ) );
		EventDelegate.Set( _inputMisteryIce3.onSubmit, () => OnSubmitMisteryBox( _inputMisteryIce3.value, EMisteryBox.Ice3 ) );
		EventDelegate.Set( _inputMisteryIce4.onSubmit, () => OnSubmitMisteryBox( _inputMisteryIce4.value, EMisteryBox.Ice4 ) );
		EventDelegate.Set( _inputMisteryStone1.onSubmit, () => OnSubmitMisteryBox( _inputMisteryStone1.value, EMisteryBox.Stone1 ) );
		EventDelegate.Set( _inputMisteryStone2.onSubmit, () => OnSubmitMisteryBox( _inputMisteryStone2.value, EMisteryBox.Stone2 ) );
		EventDelegate.Set( _inputMisteryStone3.onSubmit, () => OnSubmitMisteryBox( _inputMisteryStone3.value, EMisteryBox.Stone3 ) );
		EventDelegate.Set( _inputMisteryStone4.onSubmit, () => OnSubmitMisteryBox( _inputMisteryStone4.value, EMisteryBox.Stone4 ) );
		EventDelegate.Set( _inputMisteryStone5.onSubmit, () => OnSubmitMisteryBox( _inputMisteryStone5.value, EMisteryBox.Stone5 ) );
	}

	/// <summary>
	/// Pushes every input's current text, so values the user typed but never submitted are saved
	/// too.
	/// </summary>
	public void SubmitAll()
	{
		OnSubmitMisteryBox( _inputMisteryRocketVrt.value, EMisteryBox.RocketVrt );
		OnSubmitMisteryBox( _inputMisteryRocketAsc.value, EMisteryBox.RocketAsc );
		OnSubmitMisteryBox( _inputMisteryRocketDsc.value, EMisteryBox.RocketDsc );
		OnSubmitMisteryBox( _inputMisteryTargetBall.value, EMisteryBox.TargetBall );
		OnSubmitMisteryBox( _inputMisteryBoomBall.value, EMisteryBox.BoomBall );
		OnSubmitMisteryBox( _inputMisteryRainbowBall.value, EMisteryBox.RainbowBall );
		OnSubmitMisteryBox( _inputMisteryTornado.value, EMisteryBox.Tornado );
		OnSubmitMisteryBox( _inputMisteryLava.value, EMisteryBox.Lava );
		OnSubmitMisteryBox( _inputMisteryIce1.value, EMisteryBox.Ice1 );
		OnSubmitMisteryBox( _inputMisteryIce2.value, EMisteryBox.Ice2 );
		OnSubmitMisteryBox( _inputMisteryIce3.value, EMisteryBox.Ice3 );
		OnSubmitMisteryBox( _inputMisteryIce4.value, EMisteryBox.Ice4 );
		OnSubmitMisteryBox( _inputMisteryStone1.value, EMisteryBox.Stone1 );
		OnSubmitMisteryBox( _inputMisteryStone2.value, EMisteryBox.Stone2 );
		OnSubmitMisteryBox( _inputMisteryStone3.value, EMisteryBox.Stone3 );
		OnSubmitMisteryBox( _inputMisteryStone4.value, EMisteryBox.Stone4 );
		OnSubmitMisteryBox( _inputMisteryStone5.value, EMisteryBox.Stone5 );
	}

	private void SetMisteryPreset( int index )
	{
		// An index of zero or less zeroes every value instead of reading a table. The inputs are
		// refreshed either way, so they show what the stage now holds.
		if ( index <= 0 )
			InitZeroMisteryBoxPreset();
		else
			SetMisteryBoxPreset( index );

		UpdateUIMisteryBoxProb();
	}

	public void UpdateUIMisteryBoxProb()
	{
		// Shows -1 in every field while no stage is set.
		_inputMisteryRocketVrt.value = GetMisteryBoxProbability( EMisteryBox.RocketVrt ).ToString();
		_inputMisteryRocketAsc.value = GetMisteryBoxProbability( EMisteryBox.RocketAsc ).ToString();
		_inputMisteryRocketDsc.value = GetMisteryBoxProbability( EMisteryBox.RocketDsc ).ToString();
		_inputMisteryTargetBall.value = GetMisteryBoxProbability( EMisteryBox.TargetBall ).ToString();
		_inputMisteryBoomBall.value = GetMisteryBoxProbability( EMisteryBox.BoomBall ).ToString();
		_inputMisteryRainbowBall.value = GetMisteryBoxProbability( EMisteryBox.RainbowBall ).ToString();
		_inputMisteryTornado.value = GetMisteryBoxProbability( EMisteryBox.Tornado ).ToString();
		_inputMisteryLava.value = GetMisteryBoxProbability( EMisteryBox.Lava ).ToString();
		_inputMisteryIce1.value = GetMisteryBoxProbability( EMisteryBox.Ice1 ).ToString();
		_inputMisteryIce2.value = GetMisteryBoxProbability( EMisteryBox.Ice2 ).ToString();
		_inputMisteryIce3.value = GetMisteryBoxProbability( EMisteryBox.Ice3 ).ToString();
		_inputMisteryIce4.value = GetMisteryBoxProbability( EMisteryBox.Ice4 ).ToString();
		_inputMisteryStone1.value = GetMisteryBoxProbability( EMisteryBox.Stone1 ).ToString();
		_inputMisteryStone2.value = GetMisteryBoxProbability( EMisteryBox.Stone2 ).ToString();
		_inputMisteryStone3.value = GetMisteryBoxProbability( EMisteryBox.Stone3 ).ToString();
		_inputMisteryStone4.value = GetMisteryBoxProbability( EMisteryBox.Stone4 ).ToString();
		_inputMisteryStone5.value = GetMisteryBoxProbability( EMisteryBox.Stone5 ).ToString();
	}

	private void OnSubmitMisteryBox( string input, EMisteryBox type )
	{
		// Empty, non-numeric or out-of-range text all store 0, because TryParse leaves prob at 0
		// when it fails; for example, "abc" and "12x" both become 0.
		int prob = 0;
		if ( !string.IsNullOrEmpty( input ) )
		{
			int.TryParse( input, out prob );
		}

		SetMisteryBoxProbability( type, prob );
	}

	private void InitZeroMisteryBoxPreset()
	{
		if ( null == stage )
			return;

		stage.Data.InitZeroMisteryBoxPreset();
	}

	private void SetMisteryBoxPreset( int idx )
	{
		// An index that fails the IsValidIndex check, or a missing stage, leaves the current
		// values unchanged.
		if ( false == _misteryBoxPreset.IsValidIndex( idx ) )
			return;

		if ( null == stage )
			return;

		stage.Data.SetMisteryBoxPreset( _misteryBoxPreset[idx] );
	}

	private void SetMisteryBoxProbability( EMisteryBox type, int prob )
	{
		if ( null == stage )
			return;

		stage.Data.SetMisteryBoxProbability( type, prob );
	}

	private int GetMisteryBoxProbability( EMisteryBox type )
	{
		// -1 marks that there is no stage to read from.
		if ( null == stage )
			return -1;

		return stage.Data.GetMisteryBoxProbability( type );
	}

	/// <summary>
	/// Expects an option text shaped like "2_name". The part before the first underscore becomes
	/// the preset index, so "0_x" zeroes every value.
	/// </summary>
	public void OnChangeMisteryPreset( string selected )
	{
		Logger.Log( "OnChangeMisteryPreset: " + selected );

		string[] sd = selected.Split( '_' );
		// Text without an underscore is ignored, but a prefix that isn't a number makes
		// Convert.ToInt32 throw.
		if ( sd.Length > 1 )
		{
			Logger.Log( "OnChangeMisteryPreset: " + sd[0] );
			SetMisteryPreset( Convert.ToInt32( sd[0] ) );
		}
	}
}
