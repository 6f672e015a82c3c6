/*
 * Knockback debuff that pushes the victim's Rigidbody with impulses while the victim stays within
 * Radius of the source object. Act caches the rigidbody and source transform on its first call. It
 * then either starts the ApplyPush coroutine on the victim or, if one is already running, extends
 * its remaining time by PushTime. Each step of ApplyPush combines a push away from the source, a
 * horizontal sideways part and a fixed extra vector, scaled by PushForceCurve at the victim's
 * closeness. isPushing, pushTimeLeft and prevTangent are shared between Act and the coroutine.
 */
using System;
using System.Collections;
using UnityEngine;
using System.IO;

namespace Debuffs
{
    public class PushEffect : TimeDependentDebuff
    {
        /// <summary>
        /// Evaluated at closeness, 1 at the source and 0 at Radius; the default gives 5 at the
        /// centre, 7 at the edge and 6 halfway.
        /// </summary>
        public AnimationCurve PushForceCurve = AnimationCurve.Linear(0f, 7f, 1f, 5f);
        public float Radius = 10f;
        /// <summary>
        /// Seconds of pushing per activation, which the coroutine spends in 0.01 s steps.
        /// </summary>
        public float PushTime = 1f;
        public bool UseRelDirection = true;
        public float RelDirectionMul = 0.5f;
        public bool UseTangent = true;
        public float TangentMul = 1f;
        public Vector3 AddDirectionVector = Vector3.zero;

        /// <summary>
        /// Cached by the first Act together with myTrans and reused by later calls.
        /// </summary>
        protected Rigidbody TargetRig;
        protected Transform myTrans;
        protected bool isPushing = false;

        /// <summary>
        /// Counts down inside the coroutine; a value at or below 0 ends the loop on its next check.
        /// </summary>
        protected float pushTimeLeft = -1f;

        public PushEffect() : base(1f, 0, 1, null, false)
        {
        }

        public override DebuffType type
        {
            get { return DebuffType.PUSH; }
        }

        /// <summary>
        /// Field order here must match FromFile exactly.
        /// </summary>
        protected override void ToFile(BinaryWriter writer)
        {
            base.ToFile(writer);
            UsefulServer.SerializeCurve(writer, PushForceCurve);
            writer.Write(Radius);
            writer.Write(PushTime);
            writer.Write(UseRelDirection);
            writer.Write(RelDirectionMul);
            writer.Write(UseTangent);
            writer.Write(TangentMul);
            UsefulServer.SerializeVector3(writer, AddDirectionVector);
        }

        protected override void FromFile(BinaryReader reader)
        {
            base.FromFile(reader);
            PushForceCurve = UsefulServer.DeSerializeCurve(reader);
            Radius = reader.ReadSingle();
            PushTime = reader.ReadSingle();
            UseRelDirection = reader.ReadBoolean();
            RelDirectionMul = reader.ReadSingle();
            UseTangent = reader.ReadBoolean();
            TangentMul = reader.ReadSingle();
            AddDirectionVector = UsefulServer.DeSerializeVector3(reader);
        }

        /// <summary>
        /// The curvy layout stores push time and both multipliers as curves, unlike the plain
        /// layout, so the two formats cannot be read with each other's reader.
        /// </summary>
        protected override void ToFileCurvy(BinaryWriter writer, AllDebuffCurvyParameters par)
        {
            base.ToFileCurvy(writer,par);
            UsefulServer.SerializeCurve(writer, par.PushForceCurve);
            writer.Write(par.Radius);
            UsefulServer.SerializeCurve(writer, par.PushTime);
            writer.Write(par.UseRelDirection);
            UsefulServer.SerializeCurve(writer, par.RelDirectionMul);
            writer.Write(par.UseTangent);
            UsefulServer.SerializeCurve(writer, par.TangentMul);
            UsefulServer.SerializeVector3(writer, par.AddDirectionVector);
        }

        protected override void FromFileCurvy(BinaryReader reader, AllDebuffCurvyParameters par)
        {
            base.FromFileCurvy(reader,par);
            par.PushForceCurve = UsefulServer.DeSerializeCurve(reader);
            par.Radius = reader.ReadSingle();
            par.PushTime = UsefulServer.DeSerializeCurve(reader);
            par.UseRelDirection = reader.ReadBoolean();
            par.RelDirectionMul = UsefulServer.DeSerializeCurve(reader);
            par.UseTangent = reader.ReadBoolean();
            par.TangentMul = UsefulServer.DeSerializeCurve(reader);
            par.AddDirectionVector = UsefulServer.DeSerializeVector3(reader);
        }

        public override void UpgradeDebuff(float amount)
        {
        }

        public override void FromParams(AllDebuffParameters par)
        {
            base.FromParams(par);
            PushForceCurve = par.PushForceCurve;
            PushTime = par.PushTime;
            UseTangent = par.UseTangent;
            UseRelDirection = par.UseRelDirection;
            AddDirectionVector = par.AddDirectionVector;
            RelDirectionMul = par.RelDirectionMul;
            UseRelDirection = par.UseRelDirection;
            Radius = par.Radius;
            TangentMul = par.TangentMul;
        }

        public override void FromCurvyParams(AllDebuffCurvyParameters par, float t, float damageMod)
        {
            base.FromCurvyParams(par, t, damageMod);
            PushForceCurve = par.PushForceCurve;
            // The force curve and radius are copied as they are, while the time and the two
            // multipliers are sampled at t.
            PushTime = par.PushTime.Evaluate(t);
            UseTangent = par.UseTangent;
            UseRelDirection = par.UseRelDirection;
            AddDirectionVector = par.AddDirectionVector;
            RelDirectionMul = par.RelDirectionMul.Evaluate(t);
            UseRelDirection = par.UseRelDirection;
            Radius = par.Radius;
            TangentMul = par.TangentMul.Evaluate(t);
        }

        public override AllDebuffParameters ToParams(AllDebuffParameters par)
        {
            par.PushForceCurve = PushForceCurve;
            par.PushTime = PushTime;
            par.UseTangent = UseTangent;
            par.UseRelDirection = UseRelDirection;
            par.AddDirectionVector = AddDirectionVector;
            par.RelDirectionMul = RelDirectionMul;
            par.UseRelDirection = UseRelDirection;
            par.Radius = Radius;
            par.TangentMul = TangentMul;
            return base.ToParams(par);
        }

        public override bool isBuff
        {
            get { return false; }
        }

        protected override void OnActivation()
        {
        }

        protected override void OnDeactivation()
        {
        }


        /// <summary>
        /// Stacking only refreshes the force curve and duration; the direction settings stay as
        /// they were.
        /// </summary>
        public override void AddParams(AllDebuffParameters par)
        {
            PushForceCurve = par.PushForceCurve;
            PushTime = par.PushTime;
        }

        public override void AddParamsCurvy(AllDebuffCurvyParameters par, float t, float DamageMod)
        {
            PushForceCurve = par.PushForceCurve;
            PushTime = par.PushTime.Evaluate(t);
        }

        protected override void Act(ISupportDebuffs victim)
        {
            // Without a Rigidbody on the victim or without a source object, the debuff switches
            // itself off.
            if (TargetRig == null)
            {
                TargetRig = victim.CachedTransform.GetComponent<Rigidbody>();
                if (TargetRig == null || sourceObj == null)
                {
                    isActive = false;
                    return;
                }
                myTrans = sourceObj.transform;
            }
            if (!isPushing)
            {
                // The last argument makes mobs stop dead when the push ends, while the player
                // keeps their velocity.
                victim.StartCoroutine(ApplyPush(victim.CachedTransform, myTrans, !victim.IsPlayer));
            }
            else
            {
                // A repeat hit during a push lengthens the running push instead of starting a
                // second coroutine: 0.4 s left plus a PushTime of 1 gives 1.4 s.
                pushTimeLeft += PushTime;
            }

            if (PlayerDamageEffect != null)
            {
                SetParticles(true, myTrans);
            }
        }

        /// <summary>
        /// Last tangent used, kept across steps and across pushes so the sideways motion keeps
        /// turning one way.
        /// </summary>
        protected Vector3 prevTangent = Vector3.zero;

        public override void Clear(ISupportDebuffs victim)
        {     
            // Makes a running push loop stop at its next check.
            pushTimeLeft = -1f;
            isActive = false;
        }

        public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList)
        {
            ItemCharacteristic outChar = new ItemCharacteristic
            {
                Title = Locale.Instance.Get("UI/Anomalies/Pusher"),
                Value = string.Empty,
                OldValue = string.Empty
            };
            characteristicsList.Add(outChar);
        }

        public IEnumerator ApplyPush(Transform to, Transform from, bool targetIsMob)
        {
            isPushing = true;
            pushTimeLeft = PushTime;
            
            float mul = 1f;
            float extraMul = 1f;
            // Kinematic bodies are not pushed at all, and the coroutine only clears isPushing.
            if (!TargetRig.isKinematic)
            {
                // Runs until the time runs out, the victim reaches or passes Radius (mul at or
                // below 0), or either transform is destroyed. Time drops a fixed 0.01 per step
                // whatever the real wait was, so a PushTime of 1 gives about 100 impulses.
                while (pushTimeLeft > 0f && (mul > 0f && to != null && from != null))
                {
                    pushTimeLeft -= 0.01f;
                    Vector3 direction = to.position - from.position;
                    float magn = direction.magnitude;
                    // For example, 3 m away with Radius 10 gives 0.7.
                    mul = 1f - magn / Radius;
                    if (mul > 1f)
                    {
                        break;
                    }
                    Vector3 realDir = Vector3.zero;
                    if (UseRelDirection)
                    {
                        realDir += direction.normalized * RelDirectionMul;
                    }
                    
                    if (UseTangent && magn > 0.1f)
                    {
                        Vector3 Tangent = Vector3.zero;
                        // (-dz/dx, 0, 1) is perpendicular to the direction in the horizontal
                        // plane: for a direction of (2, 0, 2) it is (-1, 0, 1) before normalising.
                        // When the direction lies along z, the x axis is used instead.
                        if (direction.x == 0)
                        {
                            Tangent.x = 1;
                        }
                        else
                        {
                            Tangent.x = -direction.z / direction.x;
                            Tangent.z = 1;
                            Tangent.Normalize();
                        }

                        if (prevTangent != Vector3.zero)
                        {
                            // The formula's z is always +1, so its orientation flips when the
                            // direction crosses the x axis. Flipping it to agree with the previous
                            // tangent keeps the victim circling one way.
                            if (Vector3.Dot(prevTangent, Tangent) < 0)
                            {
                                Tangent *= -1;
                            }
                        }
                        
                        realDir += Tangent*TangentMul;
                        prevTangent = Tangent;
                    }
                    realDir += AddDirectionVector;
                    // If the cached body has been lost, the transform's rigidbody is used and the
                    // force is cut to a ten-thousandth.
                    if ((TargetRig == null))
                    {
                        TargetRig = to.rigidbody;
                        extraMul = 0.0001f;
                    }

                    // The direction is normalised so only the curve sets the strength; a zero sum
                    // gives no force.
                    TargetRig.AddForce(realDir.normalized*PushForceCurve.Evaluate(mul)*extraMul, ForceMode.Impulse);
                    yield return new WaitForSeconds(0.01f);
                }
                if (targetIsMob)
                {
                    TargetRig.velocity = Vector3.zero;
                }
            }
            isPushing = false;
        }
    }
}
