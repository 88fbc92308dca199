/*
 * Boss that animates a trapped prisoner at random intervals, plays a web shake on each hit with a
 * break effect for weak-point hits, and switches on three lights one after another when cleared.
 */
using UnityEngine;
using System.Collections;
using DorroRa.InGame;
using System;

public class Web : Boss
{
    // Animations
    [SerializeField]
    private Animation _animPrisoner;
    [SerializeField]
    private Animation _animWeb;
    [SerializeField]
    private Animation _animBreak;
    // Lights
    [SerializeField]
    private GameObject _lightA;
    [SerializeField]
    private GameObject _lightB;
    [SerializeField]
    private GameObject _lightC;

    public override void Init(Stage s, BaseHold b, bool isBisym = false)
    {
        base.Init(s, b, isBisym);

        // Starts with the break effect and all lights hidden; AnimClear turns the lights on later.
        _animBreak.gameObject.SetActive(false);
        _lightA.gameObject.SetActive(false);
        _lightB.gameObject.SetActive(false);
        _lightC.gameObject.SetActive(false);

        AnimPrizoner();
    }

    /// <summary>
    /// Each run waits 5 to 10 seconds, plays the prisoner clip and schedules the next, so the loop
    /// lasts until coroutines stop or the object goes away.
    /// </summary>
    public void AnimPrizoner()
    {
        StartCoroutine(_delay(UnityEngine.Random.Range(5f, 10f), () =>
        {
            _animPrisoner.Play();
            AnimPrizoner();
        }));
    }

    public IEnumerator _delay(float time, System.Action next)
    {
        yield return new WaitForSeconds(time);

        if (next != null)
        {
            next();
        }
    }

    public override void OnDestroy()
    {
        _animBreak = null;
        _animPrisoner = null;
        _animWeb = null;

        _lightA = null;
        _lightB = null;
        _lightC = null;

        base.OnDestroy();
    }

    /// <summary>
    /// Adds nothing to the base; returns its ratio.
    /// </summary>
    public override float UpdateProgressBar()
    {
        float ratio = base.UpdateProgressBar();

        return ratio;
    }

    public override void AnimTakeDamage(bool isWeakPoint)
    {
        _animWeb.Play();

        if (isWeakPoint)
        {
            StartCoroutine(_breakEffect());
        }
    }

    /// <summary>
    /// Shows the break object only for the length of the Oni_Break clip.
    /// </summary>
    IEnumerator _breakEffect()
    {
        _animBreak.gameObject.SetActive(true);
        _animBreak.Play(Momo.PrefabNames.InGame.Oni_Break);

        yield return new WaitForSeconds(_animBreak[Momo.PrefabNames.InGame.Oni_Break].length);

        _animBreak.gameObject.SetActive(false);
    }

    public override void AnimClear()
    {
        ShowWeakPoint(false);
        StartCoroutine(_animClear());
    }

    /// <summary>
    /// Lights A, B and C switch on at 0.5, 1.0 and 1.5 seconds.
    /// </summary>
    IEnumerator _animClear()
    {
        yield return new WaitForSeconds(0.5f);

        _lightA.SetActive(true);

        yield return new WaitForSeconds(0.5f);

        _lightB.SetActive(true);

        yield return new WaitForSeconds(0.5f);

        _lightC.SetActive(true);
    }
}
