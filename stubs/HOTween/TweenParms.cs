// Stand-in for HOTween's TweenParms: the chained settings of one tween.
using System.Collections.Generic;

namespace Holoville.HOTween
{
    public delegate void TweenDelegate();

    public class TweenParms
    {
        internal class PropValue
        {
            public string name;
            public object endValue;
        }

        internal List<PropValue> props = new List<PropValue>();
        internal EaseType easeType = EaseType.Linear;
        internal float delay;
        internal TweenDelegate onComplete;

        /// <summary>
        /// The end value is always an absolute target; HOTween's overload with an isRelative flag
        /// is not offered.
        /// </summary>
        public TweenParms Prop(string propertyName, object endValue)
        {
            PropValue p = new PropValue();
            p.name = propertyName;
            p.endValue = endValue;
            props.Add(p);
            return this;
        }

        public TweenParms Ease(EaseType easeType)
        {
            this.easeType = easeType;
            return this;
        }

        public TweenParms Delay(float seconds)
        {
            delay = seconds;
            return this;
        }

        public TweenParms OnComplete(TweenDelegate callback)
        {
            onComplete = callback;
            return this;
        }
    }
}
