using System.Collections.Generic;
using UnityEngine;

namespace Anomalies
{
    /// <summary>
    /// Tracks players and monsters inside the trigger, forwards nuts to onScrewNut and
    /// onAnomalyExit, and switches nearby ObjectLifters on and off with the cooldown.
    /// </summary>
    public class AnomalyCollisionController : CachedMonoBehaviour
    {
        public const int ThrowableLayer = 28;
        public RandomAnomaly myAnomaly;

        public BetterList<AnomalyVictimData> victimsList = new BetterList<AnomalyVictimData>();

        public Collider collision;
        public float OrigSize = 1f;
        public Vector3 OrigScale = Vector3.one;
        protected bool shouldScale = false;

        public string PopupOnEntranceText = string.Empty;
        public bool ILift = false;
        protected List<ObjectLifter> LiftUs = new List<ObjectLifter>();

        public OnScrewNut onScrewNut;//(Collider col, int id) -> nut in size region
        public OnAnomalyExit onAnomalyExit;//(AnomalyVictimData col) -> someone gets out and stops exposure

        protected Transform trans; 
        protected bool IsLifting = false;

        private void EmptyColAction(Collider col, int id) { }
        private void EmptyVictimAction(AnomalyVictimData col) { }

        //get/set  values from other places
        protected float DebuffsRefreshPeriod { get { return myAnomaly.DebuffsRefreshPeriod; } }

        //init names of popups from given objects
        public void InitPopups(List<int> Ids, List<bool> popups)
        {
            PopupOnEntranceText = string.Empty;
            for (int i = 0; i < Ids.Count; i++)
            {
                if (popups[i])
                {
                    if (PopupOnEntranceText.Length > 0) PopupOnEntranceText += "\n";
                    PopupOnEntranceText += Locale.Instance.Get("UI/Anomalies/Properties/" + AnomalyPropertiesIndentirifers.S.IdentifiersMap[Ids[i]]);
                }
            }
        }

        //initializing the controller and all other important things
        public void Awake()
        {
            // The collider is taken from this object first, then from its children. A sphere is
            // created only when neither has one.
            collision = gameObject.GetComponent<Collider>();
            if (collision == null)
            {
                //if there is no collision controller attached, getting it from children
                collision = CachedTransform.GetComponentInChildren<Collider>();
            }
            if (collision == null)
            {
                //if there is still no collision controller, creating for ourselves
                var col = gameObject.AddComponent<SphereCollider>();
                col.center = Vector3.zero;
                // OrigSize is treated as a diameter here, so the default of 1 gives a radius of
                // 0.5.
                col.radius = OrigSize / 2f;
                collision = col;
            }
            else
            {
                //assuming that we have a child-object controller, getting some data from it
                OrigSize = collision.bounds.size.x * CachedTransform.localScale.x / 2f;
                shouldScale = collision.GetType() == typeof(SphereCollider);
                if (shouldScale)
                {
                    OrigSize *= 2f;
                }
            }
            // Forced to be a trigger so that OnTriggerEnter and OnTriggerExit fire instead of
            // physical contact.
            collision.isTrigger = true;
            trans = collision.transform;
            OrigScale = CachedTransform.localScale;

            //init actions manually initially so there won't be NREs
            onScrewNut = new OnScrewNut(EmptyColAction);
            onAnomalyExit = new OnAnomalyExit(EmptyVictimAction);
        }

        public void Start()
        {
        }

        //object lifters are looked up in Update() BUT intentionally.
        //they can exist around an anomaly much later than we create an anomaly
        public void Update()
        {
            // Lifters are searched for only while the list is empty. Once some are found, the list
            // is never refreshed.
            if (ILift && !myAnomaly.OnRealCooldown && LiftUs.Count == 0)
            {
                //if we have any object lifters
                float mySqrSize = myAnomaly.mySize;//def size
                // Squared size is compared with sqrMagnitude. A size of 3 gives 9, so a lifter at
                // distance 2.9 (8.41) is added.
                mySqrSize *= mySqrSize;
                var found = FindObjectsOfType<ObjectLifter>(); //finding them

                for (int i = 0; i < found.Length; i++)
                {
                    //calculating their sqr distance to anomaly, we won't need actual magnitude here
                    Transform lifterTrans = found[i].transform;
                    float dist = (lifterTrans.position - CachedTransform.position).sqrMagnitude;
                    if (dist < mySqrSize)
                        LiftUs.Add(found[i]); //if close to us - add to lifter list
                }

                if (LiftUs.Count == 0)
                {
                    // With nothing nearby, ILift is cleared so FindObjectsOfType is not repeated
                    // every frame.
                    ILift = false; //if no lifters found - mark as useless so it won't manage its list anymore
                }
            }

            //on/off lifting depending on cooldowns
            bool isOnCooldown = myAnomaly.OnRealCooldown;

            // IsLifting makes StartLifting and StopLifting fire once per change of cooldown state,
            // not every frame.
            if (ILift && !IsLifting && !isOnCooldown)
            {
                for (int i = 0; i < LiftUs.Count; i++)
                {
                    LiftUs[i].StartLifting();
                }
                IsLifting = true;
            }
            else if (ILift && IsLifting && myAnomaly.OnRealCooldown)
            {
                for (int i = 0; i < LiftUs.Count; i++)
                {
                    LiftUs[i].StopLifting();
                }
                IsLifting = false;
            }
        }

        //on uninvited guest in anomaly
        public void OnTriggerEnter(Collider col)
        {
            GameObject GO = col.gameObject;
            if (GO == CachedGameObject)
                return;

            if (GO.layer == ThrowableLayer)
            {                
                //we have a nut!
                onScrewNut(col, col.gameObject.GetComponent<Throwable>().PropertyID);
            }
            else
            {
                int layer = GO.layer;
                bool isPlayer = layer == (int)OptimizationInfoManager.LayerType.PLAYER;
                if (isPlayer || layer == (int)OptimizationInfoManager.LayerType.MONSTER)
                {
                    AI monsterAi = null;
                    if (layer == (int)OptimizationInfoManager.LayerType.MONSTER)
                    {
                        monsterAi = GO.GetComponent<AI>();
                    }
                    if (isPlayer)
                    {
                        RandomAnomaly.OnAnomalyTrigger(true, myAnomaly.AnomalyID);
                    }

                    //prepare victim data
                    AnomalyVictimData data = new AnomalyVictimData();
                    data.ExposureStartTime = Time.time;
                    data.VictimObject = GO;
                    data.VictimTransform = col.transform;
                    data.IsPlayer = isPlayer;
                    data.NextDebuffTime = Time.time + DebuffsRefreshPeriod;

                    //init controller and stuff
                    if (!isPlayer)
                    {
                        data.NPCVictimData = GO.GetComponent<CharacterDamage>();
                        if (data.NPCVictimData == null)
                        {
                            // A monster without CharacterDamage is never added as a victim, so it
                            // gets no effects and has no exit entry.
                            return;
                        }
                        data.VictimController = data.NPCVictimData.MyDebuffsController;
                    }
                    else
                    {
                        data.VictimController = GameClient.player.PlayerData.myDebuffsController;
                    }

                    // No duplicate check is made. An object entering with several colliders gets
                    // one entry per collider, and each exit removes only the first match.
                    victimsList.Add(data);

                    if (data.IsPlayer && PopupOnEntranceText != string.Empty)
                    {
                        HUD.Instance.ShowPopupMessage(PopupOnEntranceText, 3f, UIColors.Instance.AnomalyPopupMessageColor);
                    }
                }
            }
        }

        //on victim exit
        public void OnTriggerExit(Collider col)
        {
            GameObject GO = col.gameObject;
            int layer = GO.layer;
            // The ScrewNut tag counts as a nut on exit even off layer 28.
            if (GO.layer == ThrowableLayer || GO.tag == "ScrewNut")
            {
                myAnomaly.NutLeftAnomaly(col);
            }
            else
            {
                bool isPlayer = layer == (int)OptimizationInfoManager.LayerType.PLAYER;
                if (isPlayer || layer == (int)OptimizationInfoManager.LayerType.MONSTER)
                {
                    if (isPlayer)
                    {
                        RandomAnomaly.OnAnomalyTrigger(false, myAnomaly.AnomalyID);
                    }

                    for (int i = 0; i < victimsList.size; i++)
                    {
                        AnomalyVictimData data = victimsList.buffer[i];
                        if (data.VictimObject == GO)
                        {
                            // The entry is removed before onAnomalyExit runs, so the handler sees
                            // the list without this victim.
                            victimsList.RemoveAt(i);
                            onAnomalyExit(data);
                            break;
                        }
                    }
                }
            }
        }
    }
}
