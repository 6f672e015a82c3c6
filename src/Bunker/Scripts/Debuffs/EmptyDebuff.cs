using System;
using UnityEngine;

namespace Debuffs
{
    [Serializable]
    public class EmptyDebuff : BaseDebuff
    {
        
        public EmptyDebuff() : base()
        {
        }

        public override DebuffType type
        {
            get { return DebuffType.EMPTY; }
        }
    }
}
