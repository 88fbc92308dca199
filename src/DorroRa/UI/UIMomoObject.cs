/*
 * Manages the transport character shown in a UI panel: the user's transport loaded under
 * momoParent, an optional placeholder transport kept in TransportEmpty, and a parked copy used
 * after landing. mTransportController points at whichever transport is currently driven, and state
 * and animation calls go through it, skipped when it is null or in the ready or incoming states.
 * CreateMomoData has to run as a coroutine with emptyMomo set before Landing, because Landing
 * activates the placeholder and switches control to it. Reset and RemoveMomo both tear down the
 * loaded transport and parked car, but only RemoveMomo also destroys the current controller when
 * it is the placeholder.
 */
using Momo;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AnimationState = UnityEngine.AnimationState;
using DorroRa;
using DorroRa.UI;

namespace DorroRa.UI
{
    public class UIMomoObject : MonoBehaviour
    {
        public Camera uiCamera;

        /// <summary>
        /// Looked up in Awake before parkedCarRoot falls back to momoParent, so it stays null
        /// unless parkedCarRoot is assigned, and OnParkingCar then completes at once.
        /// </summary>
        private Animation parkingCarAnimation;

        public Transform momoParent;
        public Transform parkedCarRoot;
        public TransportController GetTransportController { get { return this.mTransportController; } }

		TransportController mTransportController = null;


		/// <summary>
		/// Read by the load callbacks in SetMomoData and CreateMomoData to apply a hide that was
		/// requested before a transport existed; only SetMomoData resets it, and isAllHide,
		/// afterwards.
		/// </summary>
		public bool isForcedHide = false;

        UIPanel uiPanel;



        Animation moveplanetTransportAni;


        void Awake()
        {
            uiPanel = this.GetComponent<UIPanel>();
            if (parkedCarRoot != null)
            {
                parkingCarAnimation = parkedCarRoot.GetComponent<Animation>();
            }
            if (parkedCarRoot == null)
            {
                parkedCarRoot = momoParent;
            }
        }

        public void CheckIdleAnimation()
        {
            if (null != mTransportController)
            {
                mTransportController.CheckAnimationState();
            }
        }


        public int PanelDepth
        {
            get { return uiPanel.depth; }
        }

        /// <summary>
        /// Returns the clip length in seconds so the caller can wait for it, or 0 when the clip is
        /// missing; momoParent's Animation is looked up on the first call and cached.
        /// </summary>
        public float PlayMovePlanetTransportAnimation(bool isTransportIn)
        {
            if (moveplanetTransportAni == null)
            {
                moveplanetTransportAni = momoParent.GetComponent<Animation>();
            }
            // True selects the "_In" clip and false the "_Out" clip.
            string clipName = !isTransportIn == true ? "LobbyMovePlanet_Car_Out" : "LobbyMovePlanet_Car_In";
            AnimationClip clip = moveplanetTransportAni.GetClip(clipName);
            if (null != clip)
            {
                moveplanetTransportAni.clip = clip;
                moveplanetTransportAni.Play();
                return clip.length;
            }
            return 0.0f;
        }


        /// <summary>
        /// Keeps the placeholder alive but inactive; a current controller is destroyed only if it
        /// is not the placeholder, and the reference is cleared either way.
        /// </summary>
        public void Reset()
        {
            if (null != mTransportController)
            {
                if (TransportEmpty != mTransportController)
                {
					Destroy(mTransportController.gameObject);
                }
				mTransportController = null;
            }

            if (null != parkedCar)
            {
                Destroy(parkedCar.gameObject);
                parkedCar = null;
            }

            if (TransportEmpty != null)
            {
                TransportEmpty.gameObject.SetActive(false);
            }


        }

        /// <summary>
        /// Destroys whichever controller is current, even when Landing has made it the placeholder.
        /// </summary>
        public void RemoveMomo()
        {
            if (null != mTransportController)
            {
                Destroy(mTransportController.gameObject);
                mTransportController = null;
            }

            if (null != parkedCar)
            {
                Destroy(parkedCar.gameObject);
                parkedCar = null;
            }

            if (TransportEmpty != null)
            {
                TransportEmpty.gameObject.SetActive(false);
            }



        }

        //인게임 착륙용 임시 타임카
        TransportController parkedCar = null;
        TransportController TransportEmpty = null;
        public bool isAllHide = true;

        /// <summary>
        /// Moves this object's parent, not this object, to the screen point converted through
        /// uiCamera; the z of screenPos sets the distance from the camera, and nothing happens
        /// without a parent.
        /// </summary>
        public void SetMomoParentPosition(Vector3 screenPos)
        {
            if (this.transform.parent != null)
            {
                this.transform.parent.transform.position = uiCamera.ScreenToWorldPoint(screenPos);
            }
        }

        /// <summary>
        /// Reloads the user's transport without waiting for it; the previous controller is
        /// destroyed only inside the callback, so it stays visible until the replacement arrives.
        /// </summary>
        public void SetMomoData()
        {
            if (null != parkedCar)
            {
                Destroy(parkedCar.gameObject);
                parkedCar = null;
            }

            if (TransportEmpty != null)
            {
                TransportEmpty.gameObject.SetActive(false);
            }

            // The prefab path is the transport folder plus the user's current transport texture
            // name.
            momoParent.InstTransport(ConstantValues.Path.PrefabTransportFolderPath + UserManager.MyTransportTextureName, "CommonObj", tr =>
            {
                if (null != mTransportController)
                {
                    Destroy(mTransportController.gameObject);
                    mTransportController = null;
                }
                // If the load returns null, the old controller has already been destroyed, so the
                // reference ends up null and later calls become no-ops.
                mTransportController = tr;
                if (null != mTransportController)
                {
                    mTransportController.CheckAnimationState();

                    //앞에서 HideMomo할때 타임카가 없어 실패할 경우가 있기때문에 여기서 다시 체크
                    if (isForcedHide == true)
                    {
                        mTransportController.HideMomo(isAllHide);
                    }
                    //초기화
                    isForcedHide = false;
                    isAllHide = true;
                    
                }
                else
                    Logger.LogWarning("Transport prefab name error: " + UserManager.MyTransportTextureName);
				
            });

        }

        /// <summary>
        /// Coroutine that resets, then waits for the user's transport to be created before
        /// optionally loading the placeholder, which is created only once and reused on later runs.
        /// </summary>
        public IEnumerator CreateMomoData(bool emptyMomo = true)
        {
            Reset();
            bool wait = true;
            // No destroy is needed here because Reset has just cleared the current controller.
            momoParent.InstTransport(ConstantValues.Path.PrefabTransportFolderPath + UserManager.MyTransportTextureName, "CommonObj", tr =>
            {
                mTransportController = tr;
                if (null != mTransportController)
                {
                    mTransportController.CheckAnimationState();

                    //앞에서 HideMomo할때 타임카가 없어 실패할 경우가 있기때문에 여기서 다시 체크
                    if (isForcedHide == true)
                    {
                        mTransportController.HideMomo(true);
                    }
					
                }
                else
                    Logger.LogWarning("Transport prefab name error: " + UserManager.MyTransportTextureName);
                wait = false;

            });

            // Yields one frame at a time; the coroutine only moves on once the load callback has
            // cleared wait.
            while (wait)
                yield return null;

            if (TransportEmpty == null)
            {
                if (emptyMomo)
                {
                    wait = true;

                    // The placeholder prefab is picked by a fixed id through the transport icon
                    // name format.
                    string path = ConstantValues.Path.PrefabTransportFolderPath + string.Format(Momo.SpriteNames.Transport.TransportIconFormat, 140000);
                    momoParent.InstTransport(path, "CommonObj", tr =>
                    {
                        TransportEmpty = tr;
                        UIPanel panel = TransportEmpty.gameObject.AddComponent<UIPanel>();
                        //UI층이 있다면 그보다 1계단 위에 위치시킴
                        if (uiPanel != null)
                        {
                            // Places the placeholder one depth above this panel so it draws on
                            // top; e.g. a panel depth of 10 gives 11.
                            panel.depth = 1 + uiPanel.depth;
                        }
                        else
                        {
                            panel.depth = 1;
                        }
                        // Stays inactive until Landing switches control to it.
                        TransportEmpty.gameObject.SetActive(false);

                        wait = false;
                    });


                    while (wait)
                        yield return null;
                }
            }




        }

        /// <summary>
        /// Plays the parking clip from its start at normal speed, waits its length, then calls
        /// onComplete; without an Animation it calls onComplete at once.
        /// </summary>
        IEnumerator OnParkingCar(Action onComplete)
        {
            if (parkingCarAnimation == null)
            {
                if (onComplete != null) onComplete();
                yield break;
            }
            AnimationState anim = this.parkingCarAnimation["Anim_IngameUI_CarParking"];
            anim.time = 0;
            anim.speed = 1f;
            parkingCarAnimation.PlayAnimationClip("Anim_IngameUI_CarParking");

            yield return new WaitForSeconds(anim.length);

            if (onComplete != null) onComplete();
        }

        /// <summary>
        /// Turn counts above 5 give Normal, 3 to 5 give InGame_DontLike, and below 3, including
        /// zero or negative, give InGame_Angry; e.g. 4 gives InGame_DontLike. Nothing changes while
        /// in the ready or incoming state.
        /// </summary>
        public void UpdateMomoStateByRemainTurnCount(int turn)
        {
            if (null != mTransportController)
            {
                if (IsMomoInGameReady()) return;
                if (turn > 5)
                {
                    SetMomoState(MomoState.Normal);
                }

                if (turn <= 5)
                {
                    if (turn >= 3)
                    {
                        SetMomoState(MomoState.InGame_DontLike);
                    }
                    else
                    {
                        SetMomoState(MomoState.InGame_Angry);
                    }

                }
            }

        }

        public void SetMomoState(MomoState state)
        {
            if (null != mTransportController)
            {
                mTransportController.SetMomoState(state);
            }
        }

        /// <summary>
        /// Assumes a non-null controller; every caller checks that first.
        /// </summary>
        bool IsMomoInGameReady()
        {
            return mTransportController.CurrentMomoState == MomoState.InGame_Ready || mTransportController.CurrentMomoState == MomoState.InGame_InComming;
        }

        public void PlayAnimationInGame(MomoAnimationType type, MomoAnimationType addMotion = MomoAnimationType.Unknown)
        {
            if (null != mTransportController)
            {
                if (IsMomoInGameReady()) return;
                mTransportController.PlayAnimation(type, addMotion);
            }
        }

        /// <summary>
        /// Entering the incoming state also makes later turn-based updates and PlayAnimationInGame
        /// calls no-ops through IsMomoInGameReady.
        /// </summary>
        public void JumpingMomo()
        {
            if (null != mTransportController)
            {
                this.transform.localPosition = Vector3.zero;
                mTransportController.SetMomoState(MomoState.InGame_InComming, false);
                mTransportController.PlayAnimation(MomoAnimationType.InGame_Jump);
            }
        }

        public void ReadyMomoInGame()
        {
            if (mTransportController != null)
            {
                mTransportController.SetMomoState(MomoState.InGame_Ready, false);
            }
        }

        /// <summary>
        /// On the first landing the current transport is handed over as the parked car, reparented
        /// under parkedCarRoot and given its parking animation, after which its own animation is
        /// stopped. Control then moves to the placeholder, which plays the landing animation. Later
        /// calls skip the parking step because parkedCar is already set.
        /// </summary>
        public void Landing()
        {
            if (mTransportController != null)
            {
                if (parkedCar == null)
                {
                    parkedCar = mTransportController;
                    parkedCar.transform.SetParent(parkedCarRoot);
                    parkedCar.SetMount(false);
                    StartCoroutine(
                    OnParkingCar(() =>
                    {
                        if(parkedCar != null)
						{
							parkedCar.StopAnimation();
						}
                    }));
                }

                TransportEmpty.gameObject.SetActive(true);
                // From here the placeholder is the current controller, so Reset deactivates it
                // instead of destroying it.
                mTransportController = TransportEmpty;

                mTransportController.SetMomoState(MomoState.InGame_InComming, false);
                mTransportController.PlayAnimation(MomoAnimationType.InGame_Landing);




            }


        }
    }
}
