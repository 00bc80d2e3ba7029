/*
 * Animates a float from 0 to 1 and back to follow a boolean target, where true means 1 and false
 * means 0. _final holds the target and _v holds the eased current value. Play, GotoAndStop, Stop
 * or a change on the bound ActionValue<bool> move the target, and Frame must be called each frame
 * to step _v toward it. Frame inverts the ease to get linear progress, advances it by deltaTime
 * over the duration, clamps it, and applies the ease again.
 */
using UnityEngine;

namespace DrariFen
{
    [System.Serializable]
    public class BoolValueTween
    {
        ActionValue<bool> actionValue;
        public float v { get { return _v == null ? 0f : _v.v; } }
        public bool vBool { get { if (_final == null) return false; if (_final.v != 1f) return false; return true; } }
        public float vFinal { get { return _final == null ? 0f : _final.v; } }

        ActionValue<float> _final = new ActionValue<float>(0f);
        ActionValue<float> _v = new ActionValue<float>(0f);

        [SerializeField] float durationOut = 0.2f;
        [SerializeField] float durationIn = 0.2f;

        [SerializeField] EaseOne.Ease easeOut;
        [SerializeField] EaseOne.Ease easeIn;

        public BoolValueTween(ActionValue<bool> _actionValue)
        {
            actionValue = _actionValue;
            actionValue.onChange += UpdateFromActionValue;
            float d = actionValue.v ? 1f : 0f;
            _final.v = d;
            _v.v = d;
        }

        public BoolValueTween(ActionValue<bool> _parent, EaseOne.Ease _easeIn, EaseOne.Ease _easeOut, float _durationIn, float _durationOut)
        {
            actionValue = _parent;
            actionValue.onChange += UpdateFromActionValue;
            float d = actionValue.v ? 1f : 0f;
            _final.v = d;
            _v.v = d;
            easeIn = _easeIn;
            easeOut = _easeOut;
            durationIn = _durationIn;
            durationOut = _durationOut;
        }

        public BoolValueTween(bool value)
        {
            float d = value ? 1f : 0f;
            _final.v = d;
            _v.v = d;
        }

        public bool Finished()
        {
            return vFinal == v;
        }

        /// <summary>
        /// Stop(true) jumps to the target; Stop(false) freezes at the current value by making it
        /// the target, so Frame then does nothing.
        /// </summary>
        public void Stop(bool finish)
        {
            if (finish)
                _v.v = _final.v;
            else
                _final.v = _v.v;
        }

        public void GotoAndStop(bool v)
        {
            float d = v ? 1f : 0f;
            _v.v = d;
            _final.v = d;
        }

        public void Play(bool v)
        {
            _final.v = v ? 1f : 0f;
        }

        void UpdateFromActionValue()
        {
            _final.v = actionValue.v ? 1f : 0f;
        }

        public void Frame()
        {
            if (_final.v == _v.v) return;

            // Rising toward 1 counts as out and uses the Out duration and ease; falling toward 0
            // uses the In ones.
            bool _out = _final.v > _v.v;
            float duration = _out ? durationOut : durationIn;
            var ease = _out ? easeOut : easeIn;
            EaseOne.Func func = EaseOne.GetFunc(ease);
            // With an identity ease, _v 0.4, target 1, durationOut 0.2 and deltaTime 0.05, this
            // gives 0.4 + 0.25 = 0.65; two more such frames clamp to 1.
            float linearV = EaseOne.GetFuncInv(ease)(_v.v);
            linearV += ((Time.deltaTime / duration) * (_out ? 1f : -1f));
            linearV = Mathf.Clamp01(linearV);
            _v.v = func(linearV);
        }

        public float vLinear
        {
            get
            {
                if (_v.v == 0f || _v.v == 1f)
                {
                    return _v.v;
                }
                return Mathf.Clamp01(EaseOne.GetFuncInv(_final.v > _v.v ? easeOut : easeIn)(_v.v));
            }
        }
    }
}
