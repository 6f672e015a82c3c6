/*
 * Keeps the list of active effects on one ISupportDebuffs target and decides what happens when a
 * new one arrives. ApplyDebuff pairs the newcomer with each existing entry through BaseDebuff's +
 * operator and drops the entries it replaces. It then either appends the newcomer or discards it,
 * and in both cases runs Tick. Tick switches entries on, advances each active one with
 * UpdateDebuff and removes those that report they are finished, while ClearDebuffs removes entries
 * on demand. Every removal calls Clear on the entry before OnClearedDebuff fires.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Debuffs
{
    public class DebuffsController
    {
        /// <summary>
        /// Target passed to every Clear and UpdateDebuff call made here; fixed at construction.
        /// </summary>
        private ISupportDebuffs sufferer;
        /// <summary>
        /// Raised only when ApplyDebuff appends the newcomer as a separate entry, after the Tick
        /// that follows the append.
        /// </summary>
        public System.Action<BaseDebuff> OnAppliedDebuff;
        /// <summary>
        /// Raised after an entry has been cleared and removed, whether by ClearDebuffs, by
        /// replacement in ApplyDebuff or by expiry in Tick.
        /// </summary>
        public System.Action<BaseDebuff> OnClearedDebuff;

        private BetterList<BaseDebuff> debuffsList = new BetterList<BaseDebuff>();
        public DebuffsController(ISupportDebuffs sufferer)
        {
            this.sufferer = sufferer;
        }

        /// <summary>
        /// Exposes the live list, not a copy; changes made through it bypass Clear and both events.
        /// </summary>
        public BetterList<BaseDebuff> DebuffsList
        {
            get { return debuffsList; }
        }

        /// <summary>
        /// Counts entries whose type and buff flag both match; an entry of the right type but the
        /// opposite flag is not counted.
        /// </summary>
        public int GetDebuffsCount(DebuffType type, bool bBuff)
        {
            int res = 0;
            for (int i = 0; i < debuffsList.size; i++)
            {
                BaseDebuff T = debuffsList.buffer[i];
                if (T.type == type && T.isBuff == bBuff)
                {
                    res++;
                }
            }
            return res;
        }

        public int GetDamageDebuffsCount(DamageType damageType, bool bBuff)
        {
            int res = 0;
            for (int i = 0; i < debuffsList.size; i++)
            {
                BaseDebuff T = debuffsList.buffer[i];
                // The is-check guards the cast below; DAMAGE entries of any other class are never
                // counted.
                if (T.type == DebuffType.DAMAGE && T.isBuff == bBuff && T is PeriodicDamageDebuff)
                {
                    PeriodicDamageDebuff tPeriodicDamageDebuff = (PeriodicDamageDebuff)T;
                    if (tPeriodicDamageDebuff.damageType == damageType)
                        res++;
                }

            }
            return res;
        }

        /// <summary>
        /// types and isBuffs are parallel lists, so isBuffs must be at least as long as types.
        /// IndexOf finds only the first match: with types [POISON, POISON] and isBuffs [false,
        /// true], a POISON buff hits index 0, compares true with false and does not match.
        /// </summary>
        public bool CheckIfHasOne(List<DebuffType> types, List<bool> isBuffs)
        {
            foreach (BaseDebuff T in debuffsList)
            {
                int ind = types.IndexOf(T.type);
                if (ind >= 0 && isBuffs[ind] == T.isBuff)
                {
                    return true;
                }
            }
            return false;
        }

        public void ClearDebuffs(bool bOnlyDebuffs = false)
        {
            for (int i = 0; i < debuffsList.size; i++)
            {
                BaseDebuff a = debuffsList[i];
                // With bOnlyDebuffs set, buffs stay and only non-buff entries are cleared.
                if (bOnlyDebuffs && a.isBuff)
                    continue;
                a.Clear(sufferer);
                debuffsList.RemoveAt(i);
                // Step back so the entry that now sits at index i is checked too; otherwise the
                // entry after each removed one would be skipped.
                i--;
                if (OnClearedDebuff != null)
                {
                    OnClearedDebuff(a);
                }
            }
        }

        public AdditionReturnType ApplyDebuff(BaseDebuff newDebuff)
        {
            // Null or NONE input is rejected before any scan, so no Tick runs and no event fires.
            if (newDebuff == null || newDebuff.type == DebuffType.NONE)
            {
                return AdditionReturnType.WTF;
            }
            // Stays ADDSEPARATE unless a pairing returns THROWAWAY or KILLUSBOTH; replacements and
            // unrecognised results leave it unchanged.
            AdditionReturnType res = AdditionReturnType.ADDSEPARATE;
            for (int i = 0; i < debuffsList.size; i++)
            {
                BaseDebuff old = debuffsList[i];
                // The existing entry is the left operand, so its MayBuff/MayDebuff decides
                // acceptance and the newcomer's AddBuff/AddDebuff builds the answer.
                AdditionReturnType tmpRes = old + newDebuff;
                if (tmpRes == AdditionReturnType.DUNNO)
                {
                    continue;
                }
                // Either result stops the scan at once; later entries are not compared and the
                // newcomer is not added.
                if (tmpRes == AdditionReturnType.THROWAWAY || tmpRes == AdditionReturnType.KILLUSBOTH)
                {
                    res = tmpRes;
                    break;
                }
                if (tmpRes == AdditionReturnType.ADDSEPARATE)
                {
                    continue;
                }
                // The old entry is replaced by being cleared, removed and reported, and the scan
                // goes on, so one newcomer can replace several old entries.
                if (tmpRes == AdditionReturnType.KILLFIRSTADDSECOND)
                {
                    old.Clear(sufferer);
                    BaseDebuff b = debuffsList.buffer[i];
                    debuffsList.RemoveAt(i);
                    // Revisit index i, which now holds the next entry.
                    i--;
                    if (OnClearedDebuff != null)
                    {
                        OnClearedDebuff(b);
                    }
                    continue;
                }
            }

            if (res == AdditionReturnType.ADDSEPARATE)
            {
                debuffsList.Add(newDebuff);
                // Tick runs over every entry, so the newcomer gets its first update at once and
                // all older entries advance one step as well.
                Tick();
                if (OnAppliedDebuff != null)
                {
                    OnAppliedDebuff(newDebuff);
                }
            }
            else
            {
                // Existing entries still advance even though the newcomer was not added.
                Tick();
            }
            onDebuffActivation(newDebuff, res);
            return res;
        }

        public bool CheckIfNeeded(BaseDebuff debuff)
        {
            // A canceller is worth applying only if some non-isolated entry has an ID listed in
            // its cancelType and the opposite buff flag; a canceller whose isBuff is false only
            // matches buffs. Any other type is needed exactly when it is a buff.
            if (debuff.type == DebuffType.CANCELLER)
            {
                AllDebuffParameters BDP = new AllDebuffParameters();
                BDP = debuff.ToParams(BDP);

                for (int i = 0; i < debuffsList.size; i++)
                {
                    BaseDebuff old = debuffsList.buffer[i];
                    if (!old.IsIsolated && BDP.cancelType.Contains(old.MyDebuffID) && old.isBuff != BDP.isBuff)
                        return true;
                }
                return false;
            }
            return debuff.isBuff;
        }

        public void Tick()
        {
            for (int i = 0; i < debuffsList.size; i++)
            {
                BaseDebuff a = debuffsList.buffer[i];
                // Entries flagged ManualActivation stay inactive until something else sets
                // isActive; all others switch on at their first Tick.
                if (!a.isActive && !a.ManualActivation)
                {
                    a.isActive = true;
                }
                if (a.isActive)
                {
                    // A true result means the entry is finished, and it is cleared and removed in
                    // the same pass.
                    if (a.UpdateDebuff(sufferer) == true)
                    {
                        a.Clear(sufferer);
                        BaseDebuff b = debuffsList[i];
                        debuffsList.RemoveAt(i);
                        i--;
                        if (OnClearedDebuff != null)
                        {
                            OnClearedDebuff(b);
                        }
                    }
                }
            }
        }

        private void onDebuffActivation(BaseDebuff data, AdditionReturnType res)
        {
        }
    }
}
