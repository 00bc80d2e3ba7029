/*
 * Holds a value and raises onChange when it is set to something the default equality comparer
 * finds different; equal assignments do nothing. While changeEnabled is false, changes only set
 * one pending flag, so any number of them produce a single onChange when it is set back to true.
 * Changes made with no handler attached are not recorded. change adds and removes handlers on
 * onChange.
 */
using System;
using UnityEngine;

namespace DrariFen
{
    [System.Serializable]
    public class ActionValue<T>
    {
        protected T _v;

        public ActionValue(T v)
        {
            _v = v;
        }

        public virtual T v
        {
            get
            {
                return _v;
            }
            set
            {
                if (System.Collections.Generic.EqualityComparer<T>.Default.Equals(_v, value)) return;
                _v = value;
                if (onChange != null)
                {
                    if (_changeEnabled)
                        onChange();
                    else
                        _changePending = true;
                }
            }
        }

        bool _changePending = false;
        bool _changeEnabled = true;
        public bool changeEnabled
        {
            set
            {
                if (_changeEnabled == value) return;
                _changeEnabled = value;
                if (onChange != null && _changeEnabled && _changePending)
                {
                    _changePending = false;
                    onChange();
                }
            }
        }

        public event Action onChange;

        public event Action change { add { onChange += value; } remove { onChange -= value; } }
    }
}
