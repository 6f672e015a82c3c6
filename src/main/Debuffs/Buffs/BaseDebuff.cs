/*
 * Abstract base for a single effect applied to an ISupportDebuffs target, holding its visual and
 * audio settings, merge rules and persistence. An effect is written as a type code followed by a
 * versioned field block and read back by creating an instance through DebuffsFactory that then
 * parses the block; a parallel curvy format does the same for AllDebuffCurvyParameters. ToParams
 * and FromParams move the shared fields through an AllDebuffParameters bag, which Clone relies on.
 * SetParticles spawns effect objects and PlayParticles counts TimeLeft down to remove them, while
 * the + operator decides how an arriving effect combines with one already present.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

namespace Debuffs
{
    [System.Serializable]
    public abstract class BaseDebuff
    {
        /// <summary>
        /// Transparent black when the constructor receives null.
        /// </summary>
        public Color PainColor;
        public string PlayerDamageEffectPath = string.Empty;
        public string NPCDamageEffectPath = string.Empty;
        /// <summary>
        /// Int-keyed asset paths; FromFile loads each into ScrewNutEffect under the same key.
        /// </summary>
        public Dictionary<int, string> ScrewNutEffectPath = new Dictionary<int, string>();
        public string PlayerDamageAudioEffectPath = string.Empty;
        /// <summary>
        /// Seconds a triggered particle or audio effect keeps playing; SetParticles copies it into
        /// TimeLeft.
        /// </summary>
        public float EmitLength = 1.0f;
        /// <summary>
        /// A shared ID above zero on two non-independent effects makes the + operator replace the
        /// old one; canceller checks also match on it.
        /// </summary>
        public int MyDebuffID;
        public abstract DebuffType type { get; }
        public bool IsCausedByPlayer;
        /// <summary>
        /// Cancellers skip isolated effects, and in + an isolated pair that gets past the first
        /// type check is added separately.
        /// </summary>
        public bool IsIsolated;
        public float Probability = 1f;
        /// <summary>
        /// With DRSource it sets the result of GetDeathReason, and when not INDEPENDENT it allows
        /// ID-based replacement.
        /// </summary>
        public DebuffSource source = DebuffSource.INDEPENDENT;
        public DeathReason DRSource = DeathReason.UNKNOWN;
        public bool IsHidden;

        public ParticleSystem PlayerDamageEffect;
        public ParticleSystem NPCDamageEffect;
        public Dictionary<int, ParticleSystem> ScrewNutEffect = new Dictionary<int, ParticleSystem>();
        public AudioSource PlayerDamageAudioEffect;

        public GameObject sourceObj;

        /// <summary>
        /// Holds the version read by FromFile or FromFileCurvy so later reads can branch on it.
        /// </summary>
        protected int fileVersion;

        /// <summary>
        /// When set, the controller's Tick does not switch the effect on by itself.
        /// </summary>
        public bool ManualActivation;

        /// <summary>
        /// Countdown shared by SetParticles, which refills it, PlayParticles, which drains it, and
        /// Clear, which sets it to -1 so playback ends at the next check.
        /// </summary>
        protected float TimeLeft;
        /// <summary>
        /// True while a PlayParticles coroutine runs; it stops SetParticles from spawning a second
        /// copy.
        /// </summary>
        protected bool IsPlayingParticles;

        /// <summary>
        /// Multipliers applied to each spawned particle system and audio range; 1 leaves the prefab
        /// unchanged.
        /// </summary>
        protected float ScaleMod = 1f, SizeMod = 1f, RateMod = 1f, AlphaMod = 1f;
        /// <summary>
        /// Null keeps the prefab's start speed.
        /// </summary>
        protected float? emitSpeed = null;

        /// <summary>
        /// Written at the head of every block; FromFile reads IsCausedByPlayer only from version 1
        /// on and IsHidden only from version 2 on, so older streams still load.
        /// </summary>
        private int version = 2;

        #region constructors
        public BaseDebuff(Color? painColor = null)
        {
            PainColor = (painColor == null) ? new Color(0f, 0f, 0f, 0f) : painColor.Value;
        }
        #endregion

        public virtual void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList)
        {

        }

        public virtual void GetTransmutationCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, float? newAmount)
        {
        }

        public abstract void UpgradeDebuff(float amount);

        public virtual bool isBuff
        {
            get
            {
                return false;
            }
        }

        public abstract bool isActive { get; set; }
        public abstract bool UpdateDebuff(ISupportDebuffs victim);

        public virtual int GetTypeCode()
        {
            int tC = (int)type;
            return tC;
        }

        #region saving/loading
        /// <summary>
        /// Field order here is the stream format and must match FromFile exactly. BinaryWriter
        /// length-prefixes the strings, and the dictionary goes out as a count followed by
        /// key/value pairs. IsIsolated, source and DRSource are not part of the block.
        /// </summary>
        protected virtual void ToFile(BinaryWriter writer)
        {
            writer.Write(version);
            writer.Write(PainColor.r);
            writer.Write(PainColor.g);
            writer.Write(PainColor.b);
            writer.Write(PainColor.a);
            writer.Write(Probability);
            writer.Write(IsCausedByPlayer);
            writer.Write(IsHidden);
            writer.Write(PlayerDamageEffectPath);
            writer.Write(NPCDamageEffectPath);
            int SNcount = ScrewNutEffectPath.Count;
            writer.Write(SNcount);
            foreach (KeyValuePair<int, string> pair in ScrewNutEffectPath)
            {
                writer.Write(pair.Key);
                writer.Write(pair.Value);
            }
            writer.Write(EmitLength);
            writer.Write(MyDebuffID);
            writer.Write(PlayerDamageAudioEffectPath);
        }

        protected virtual void FromFile(BinaryReader reader)
        {
            fileVersion = reader.ReadInt32();
            PainColor.r = reader.ReadSingle();
            PainColor.g = reader.ReadSingle();
            PainColor.b = reader.ReadSingle();
            PainColor.a = reader.ReadSingle();
            Probability = reader.ReadSingle();
            if (fileVersion >= 1)
            {
                IsCausedByPlayer = reader.ReadBoolean();
            }
            if (fileVersion >= 2)
            {
                IsHidden = reader.ReadBoolean();
            }
            PlayerDamageEffectPath = reader.ReadString();
            NPCDamageEffectPath = reader.ReadString();
            // Cleared first because Dictionary.Add throws on a key already present; a stream that
            // repeats a key still throws.
            ScrewNutEffectPath.Clear();
            int tCount = reader.ReadInt32();
            for (int i = 0; i < tCount; i++)
            {
                int key = reader.ReadInt32();
                string PE = reader.ReadString();
                ScrewNutEffectPath.Add(key, PE);
            }
            EmitLength = reader.ReadSingle();
            MyDebuffID = reader.ReadInt32();
            PlayerDamageAudioEffectPath = reader.ReadString();
            // Assets are loaded from Resources right after reading; an empty path gives null
            // instead of a load attempt.
            if (PlayerDamageEffectPath != string.Empty) PlayerDamageEffect = Resources.Load<ParticleSystem>(PlayerDamageEffectPath);
            else PlayerDamageEffect = null;
            if (NPCDamageEffectPath != string.Empty) NPCDamageEffect = Resources.Load<ParticleSystem>(NPCDamageEffectPath);
            else NPCDamageEffect = null;

            ScrewNutEffect.Clear();
            foreach (KeyValuePair<int, string> pair in ScrewNutEffectPath)
            {
                ParticleSystem p = Resources.Load<ParticleSystem>(pair.Value);
                ScrewNutEffect.Add(pair.Key, p);
            }
            if (PlayerDamageAudioEffectPath != string.Empty) PlayerDamageAudioEffect = Resources.Load<AudioSource>(PlayerDamageAudioEffectPath);
            else PlayerDamageAudioEffect = null;
        }

        /// <summary>
        /// Same layout as ToFile but taken from par, with colour and probability going through the
        /// UsefulServer helpers and without the IsCausedByPlayer and IsHidden flags. A null
        /// ScrewNutEffectPath is written as a zero count.
        /// </summary>
        protected virtual void ToFileCurvy(BinaryWriter writer, AllDebuffCurvyParameters par)
        {
            writer.Write(version);
            UsefulServer.SerializeColor(writer, par.PainColor);
            UsefulServer.SerializeCurve(writer, par.Probability);
            writer.Write(par.PlayerDamageEffectPath);
            writer.Write(par.NPCDamageEffectPath);
            int SNcount = par.ScrewNutEffectPath == null ? 0 : par.ScrewNutEffectPath.Count;
            writer.Write(SNcount);
            if (par.ScrewNutEffectPath != null)
            {
                foreach (KeyValuePair<int, string> pair in par.ScrewNutEffectPath)
                {
                    writer.Write(pair.Key);
                    writer.Write(pair.Value);
                }
            }
            writer.Write(par.EmitLength);
            writer.Write(par.MyDebuffID);
            writer.Write(par.PlayerDamageAudioEffectPath);
        }

        /// <summary>
        /// par.ScrewNutEffectPath must be non-null, since it is cleared before filling. Only the
        /// audio clip is loaded here; particle fields on par are set to null when their path is
        /// empty and are otherwise left as they were.
        /// </summary>
        protected virtual void FromFileCurvy(BinaryReader reader, AllDebuffCurvyParameters par)
        {

            fileVersion = reader.ReadInt32();
            par.PainColor = UsefulServer.DeSerializeColor(reader);
            par.Probability = UsefulServer.DeSerializeCurve(reader);

            par.PlayerDamageEffectPath = reader.ReadString();
            par.NPCDamageEffectPath = reader.ReadString();
            par.ScrewNutEffectPath.Clear();
            int tCount = reader.ReadInt32();
            for (int i = 0; i < tCount; i++)
            {
                int key = reader.ReadInt32();
                string PE = reader.ReadString();
                par.ScrewNutEffectPath.Add(key, PE);
            }
            par.EmitLength = reader.ReadSingle();
            par.MyDebuffID = reader.ReadInt32();
            par.PlayerDamageAudioEffectPath = reader.ReadString();

            if (par.PlayerDamageEffectPath == string.Empty) par.PlayerDamageEffect = null;
            if (par.NPCDamageEffectPath == string.Empty) par.NPCDamageEffect = null;
            if (par.PlayerDamageAudioEffectPath != string.Empty)
                par.PlayerDamageAudioEffect = Resources.Load<AudioSource>(par.PlayerDamageAudioEffectPath);
            else
                par.PlayerDamageAudioEffect = null;
        }

        /// <summary>
        /// The type code goes first so LoadDebuffFromFile can build the matching subclass before
        /// any override parses the rest.
        /// </summary>
        public static void SaveDebuffToFile(BaseDebuff saveMe, BinaryWriter writer)
        {
            writer.Write((int)saveMe.type);
            saveMe.ToFile(writer);
        }

        public static BaseDebuff LoadDebuffFromFile(BinaryReader reader)
        {
            // An unlisted code yields an EmptyDebuff from the factory, and that object reads the
            // block.
            DebuffType newType = (DebuffType)reader.ReadInt32();
            BaseDebuff ret = DebuffsFactory.GetDebuffByType(newType);
            ret.FromFile(reader);
            return ret;
        }

        public static void SaveCurvyDebuffToFile(AllDebuffCurvyParameters saveMe, BinaryWriter writer)
        {
            writer.Write((int)saveMe.Type);
            // The instance exists only to reach the type's ToFileCurvy override; the field values
            // written come from saveMe.
            BaseDebuff d = DebuffsFactory.GetDebuffByType(saveMe.Type);
            d.ToFileCurvy(writer, saveMe);
        }

        public static void LoadCurvyDebuffFromFile(BinaryReader reader, AllDebuffCurvyParameters par)
        {
            par.Type = (DebuffType)reader.ReadInt32();
            BaseDebuff d = DebuffsFactory.GetDebuffByType(par.Type);
            d.FromFileCurvy(reader, par);
        }
        #endregion

        /// <summary>
        /// Fills and returns the same par instance it receives, so calls can be chained as Clone
        /// does.
        /// </summary>
        public virtual AllDebuffParameters ToParams(AllDebuffParameters par)
        {
            par.type = this.type;
            par.MyDebuffID = this.MyDebuffID;
            par.painColor = this.PainColor;
            par.Probability = this.Probability;
            par.isBuff = this.isBuff;
            par.PlayerDamageEffect = PlayerDamageEffect;
            par.NPCDamageEffect = NPCDamageEffect;
            par.PlayerDamageAudioEffect = PlayerDamageAudioEffect;
            par.PlayerDamageEffectPath = PlayerDamageEffectPath;
            par.NPCDamageEffectPath = NPCDamageEffectPath;
            par.EmitLength = EmitLength;
            par.PlayerDamageAudioEffectPath = PlayerDamageAudioEffectPath;
            return par;
        }

        public virtual void FromParams(AllDebuffParameters par)
        {
            this.MyDebuffID = par.MyDebuffID;
            this.PainColor = par.painColor;
            this.Probability = par.Probability;
            PlayerDamageEffect = par.PlayerDamageEffect;
            NPCDamageEffect = par.NPCDamageEffect;
            PlayerDamageAudioEffect = par.PlayerDamageAudioEffect;
            PlayerDamageEffectPath = par.PlayerDamageEffectPath;
            NPCDamageEffectPath = par.NPCDamageEffectPath;
            PlayerDamageAudioEffectPath = par.PlayerDamageAudioEffectPath;
            EmitLength = par.EmitLength;
        }

        /// <summary>
        /// Probability is the curve evaluated at t; the other fields are copied unchanged.
        /// </summary>
        public virtual void FromCurvyParams(AllDebuffCurvyParameters par, float t, float damageMod)
        {
            this.MyDebuffID = par.MyDebuffID;
            this.PainColor = par.PainColor;
            this.Probability = par.Probability.Evaluate(t);
            PlayerDamageEffect = par.PlayerDamageEffect;
            NPCDamageEffect = par.NPCDamageEffect;
            PlayerDamageAudioEffect = par.PlayerDamageAudioEffect;
            PlayerDamageEffectPath = par.PlayerDamageEffectPath;
            NPCDamageEffectPath = par.NPCDamageEffectPath;
            PlayerDamageAudioEffectPath = par.PlayerDamageAudioEffectPath;
            EmitLength = par.EmitLength;
        }

        /// <summary>
        /// Builds a fresh instance through the factory, copies the shared fields through ToParams
        /// and FromParams, then copies the three fields those skip. With the base ToParams and
        /// FromParams, IsIsolated, source, ManualActivation and ScrewNutEffectPath keep the new
        /// instance's defaults.
        /// </summary>
        public virtual BaseDebuff Clone()
        {
            AllDebuffParameters BDP = new AllDebuffParameters();
            BaseDebuff newDebuff = DebuffsFactory.GetDebuffByType(type);
            newDebuff.FromParams(this.ToParams(BDP));
            newDebuff.DRSource = DRSource;
            newDebuff.IsCausedByPlayer = IsCausedByPlayer;
            newDebuff.IsHidden = this.IsHidden;
            return newDebuff;
        }

        /// <summary>
        /// Ends any particle countdown and deactivates the effect; the controller calls it before
        /// removing an entry.
        /// </summary>
        public virtual void Clear(ISupportDebuffs victim)
        {
            TimeLeft = -1f;
            isActive = false;
        }

        /// <summary>
        /// The + operator calls this on the newcomer with the existing effect as argument; the base
        /// answer keeps both as separate entries.
        /// </summary>
        public virtual AdditionReturnType AddDebuff(BaseDebuff addMe)
        {
            return AdditionReturnType.ADDSEPARATE;
        }

        /// <summary>
        /// Asked of the existing effect; returning false makes + answer THROWAWAY.
        /// </summary>
        protected virtual bool MayDebuff(BaseDebuff me)
        {
            return true;
        }

        public virtual AdditionReturnType AddBuff(BaseDebuff buff)
        {
            return AdditionReturnType.ADDSEPARATE;
        }

        protected virtual bool MayBuff(BaseDebuff me)
        {
            return true;
        }

        /// <summary>
        /// Potion and artifact effects count as self-inflicted, independent and game-object effects
        /// report DRSource, and any other source gives UNKNOWN.
        /// </summary>
        public DeathReason GetDeathReason()
        {
            DeathReason dr = DeathReason.UNKNOWN;
            switch (source)
            {
                case DebuffSource.POTION:
                case DebuffSource.ARTIFACT:
                    dr = DeathReason.SUICIDE;
                    break;
                case DebuffSource.INDEPENDENT:
                case DebuffSource.GAMEOBJECT:
                    dr = DRSource;
                    break;
                default:
                    dr = DeathReason.UNKNOWN;
                    break;
            }
            return dr;
        }

        public virtual float GetCurrentMult()
        {
            return -1f;
        }

        /// <summary>
        /// Polls TimeLeft every 0.1 s, so an EmitLength of 1 runs about ten steps; a refill by
        /// SetParticles in the meantime extends the same playback. Afterwards the objects are
        /// disabled and destroyed.
        /// </summary>
        protected virtual System.Collections.IEnumerator PlayParticles(GameObject ps, GameObject aus)
        {
            IsPlayingParticles = true;
            if (ps != null)
            {
                ps.SetActive(true);
            }
            if (aus != null)
            {
                aus.SetActive(true);
            }
            while (TimeLeft > 0f)
            {
                TimeLeft -= 0.1f;
                yield return new WaitForSeconds(0.1f);
            }
            if (ps != null)
            {
                ps.SetActive(false);
                Object.Destroy(ps);
            }
            if (aus != null)
            {
                aus.SetActive(false);
                Object.Destroy(aus);
            }
            IsPlayingParticles = false;
        }

        public virtual void SetParticles(ISupportDebuffs victim)
        {
            SetParticles(victim.IsPlayer, victim.CachedTransform);
        }

        /// <summary>
        /// TimeLeft is refilled before the IsPlayingParticles check, so a repeat hit during
        /// playback lengthens it instead of spawning a copy. Inactive NPC objects get no effects.
        /// </summary>
        public virtual void SetParticles(bool IsPlayer, Transform trans)
        {
            TimeLeft = EmitLength;
            if (IsPlayingParticles)
            {
                return;
            }
            if (!IsPlayer && !trans.gameObject.activeSelf)
            {
                return;
            }
            ParticleSystem ps = null;
            if (IsPlayer && PlayerDamageEffect != null)
            {
                ps = Object.Instantiate(PlayerDamageEffect) as ParticleSystem;
            }
            if (!IsPlayer && NPCDamageEffect != null)
            {
                ps = Object.Instantiate(NPCDamageEffect) as ParticleSystem;
            }
            if (ps != null)
            {
                // Emission stays off while the copy is adjusted and is switched back on once the
                // modifiers are in place.
                ps.enableEmission = false;
                Transform tps = ps.transform;
                // For most types the effect follows the target, and the instance's spawn position
                // is reused as a local offset. Area and loud-sound effects stay unparented at the
                // target's position plus that offset, so they remain in place when the target
                // moves.
                if (type != DebuffType.AOE && type != DebuffType.DOTAOE && type != DebuffType.LOUDSOUND)
                {
                    tps.parent = trans;
                    tps.localPosition = tps.position;
                }
                else
                {
                    tps.parent = null;
                    tps.position = trans.position + tps.position;
                }
                tps.localScale *= ScaleMod;
                ps.startSize *= SizeMod;
                ps.emissionRate *= RateMod;
                if (emitSpeed != null) ps.startSpeed = (float)emitSpeed;
                Color c = ps.startColor;
                // Alpha is clamped: 0.8 with AlphaMod 1.5 gives 1.2, which is stored as 1.
                c.a = Mathf.Clamp01(c.a * AlphaMod);
                ps.startColor = c;
                ps.enableEmission = true;
            }

            AudioSource aus = null;
            // The same audio prefab serves both player and NPC targets.
            if (PlayerDamageAudioEffect != null)
            {
                aus = Object.Instantiate(PlayerDamageAudioEffect) as AudioSource;
            }
            if (aus != null)
            {
                aus.Stop();
                Transform tps = aus.transform;
                if (type != DebuffType.AOE && type != DebuffType.DOTAOE && type != DebuffType.LOUDSOUND)
                {
                    tps.parent = trans;
                    tps.localPosition = tps.position;
                }
                else
                {
                    tps.parent = null;
                    tps.position = trans.position + tps.position;
                }
                aus.maxDistance *= ScaleMod;
                aus.Play();
            }
            if (FPSPlayer.Instance != null)
            {
                // The countdown coroutine is hosted on FPSPlayer.Instance and starts only when
                // that instance exists.
                FPSPlayer.Instance.StartCoroutine(PlayParticles(ps != null ? ps.gameObject : null, aus != null ? aus.gameObject : null));
            }
        }

        /// <summary>
        /// The controller calls this as existing + newcomer. Checks run in order: different types
        /// with the same buff flag are unrelated (DUNNO); isolation forces ADDSEPARATE; resistances
        /// of different ResistType are unrelated; a shared positive MyDebuffID on two
        /// non-independent effects means replace. Otherwise the existing effect may refuse the
        /// newcomer (THROWAWAY), or the newcomer's AddBuff or AddDebuff, picked by the existing
        /// effect's flag, gives the answer. A buff and a debuff of different types pass the first
        /// check.
        /// </summary>
        public static AdditionReturnType operator +(BaseDebuff first, BaseDebuff second)
        {
            if (first.type != second.type && first.isBuff == second.isBuff)
            {
                return AdditionReturnType.DUNNO;
            }
            if (first.IsIsolated || second.IsIsolated)
            {
                return AdditionReturnType.ADDSEPARATE;
            }
            if (first.type == DebuffType.RESISTANCE && second.type == DebuffType.RESISTANCE)
            {
                if (((ResistanceDownDebuff)first).ResistType != ((ResistanceDownDebuff)second).ResistType)
                {
                    return AdditionReturnType.DUNNO;
                }
            }
            // Example: two effects with MyDebuffID 7 and source POTION give KILLFIRSTADDSECOND;
            // with ID 0, or with either source INDEPENDENT, the decision falls to the Add methods.
            if (first.MyDebuffID == second.MyDebuffID && first.MyDebuffID > 0 && first.source != DebuffSource.INDEPENDENT && second.source != DebuffSource.INDEPENDENT)
            {
                return AdditionReturnType.KILLFIRSTADDSECOND;
            }
            if (first != null && second != null)
            {
                if ((second.isBuff && first.MayBuff(second)) || (!second.isBuff && first.MayDebuff(second)))
                {
                    if (first.isBuff)
                    {
                        return second.AddBuff(first);
                    }
                    else
                    {
                        return second.AddDebuff(first);
                    }
                }
                else
                {
                    return AdditionReturnType.THROWAWAY;
                }
            }
            else if (second != null)
            {
                return AdditionReturnType.KILLFIRSTADDSECOND;
            }
            else
            {
                return AdditionReturnType.KILLUSBOTH;
            }
        }
    }
}
