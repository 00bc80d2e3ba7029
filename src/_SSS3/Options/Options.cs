/*
 * Holds a view's boolean options and helpers that keep options in step. A Value pushes a new value
 * to its changeBool listeners and its OptionsUI controls when set to a different value, and
 * sendUpdates re-pushes the current value. Option sets can be saved to and restored from
 * name/value pairs, and one option can be read by property name from the current view through
 * reflection. OptionsCombined keeps a group equal, OptionsOnlyOne turns the others off when one
 * turns on, and OptionsListWithMaster puts a master switch over a list.
 */
using System;
using System.Reflection;
using UnityEngine;

//Base class inherited by view options, enapsulates Value class listeners and control
public class Options : MonoBehaviour {
	[NonSerialized]
	public Value[] options;

	#region Value And UI

	#region Value
	[Serializable]
	public class Value : UI_Stats_Value {
		public string name;

		[SerializeField]
		public override bool v {
			get { return _v; }
			set {
				// Returning on an unchanged value stops the loop when a listener or UI sets the
				// same value back.
				if(_v == value) {
					return;
				}
				base.v = value;
				_v = value;

				if(changeBool != null) changeBool(_v);

				if(ui != null) {
					foreach(OptionsUI ov in ui) {
						ov.UpdateFromOptions(this);
					}
				}
			}
		}
		/// <summary>
		/// Re-sends the current value even though it has not changed and skips null UI entries;
		/// UpdateValues uses this to refresh everything.
		/// </summary>
		public override void sendUpdates()
		{
			base.sendUpdates();
			if(changeBool != null) changeBool(_v);
			if(ui != null) {
				foreach(OptionsUI ov in ui) {
					if(ov != null) ov.UpdateFromOptions(this);
				}
			}
		}

		public OptionsUI[] ui;

		public delegate void EventBool(bool _v);

		public event EventBool changeBool;


		public Value(string _name) { name = _name; }
	}
	#endregion

	#region ValueSerialized
	[Serializable]
	public class ValueSerialized {
		public string name;
		public bool 	v;

		public ValueSerialized(string _name, bool _v) { name = _name; v = _v; }
	}
	#endregion
	#endregion

	#region Basic Virtual Functions
	public virtual void ResetDefaults()
	{
	}
	public virtual void AddListeners() {}
	public virtual void RemoveListeners() {}

	public virtual void UpdateValues()
	{
		if(options != null) {
			foreach(Value o in options) {
				o.sendUpdates();
			}
		}
	}
	#endregion

	//Fined some Value from current ViewControlOptions
	#region GetCurrentOptionsValue
	public static bool GetCurrentOptionsValue(string optionName, ref bool optionValue)
	{
		// Looks up the current view's public options property, then the property named optionName
		// on it. Returns false if either is missing, null or not a bool, and writes optionValue
		// only on success.
		ViewConstruct c		= ViewConstruct.Current.v;

		PropertyInfo sp	= c.GetType().GetProperty("options");
		if(sp == null) {
			return false;
		}
		Options co	= (Options)sp.GetValue(c, null);
		if(co == null) {
			return false;
		}

		PropertyInfo op		= co.GetType().GetProperty(optionName);
		if(op == null) {
			return false;
		}
		object o	= op.GetValue(co, null);
		if(o == null) {
			return false;
		}
		if(o.GetType() != typeof(bool)) {
			return false;
		}
		optionValue	= (bool)o;
		return true;
	}
	#endregion

	#region SerializeValuesToArray
	/// <summary>
	/// One entry per option, kept in the order of options.
	/// </summary>
	public ValueSerialized[] SerializeValuesToArray()
	{
		ValueSerialized[] l = new ValueSerialized[options.Length];

		Value o;
		for(int i = 0; i < options.Length; i++) {
			o 	= options[i];
			l[i]	= new ValueSerialized(o.name, o.v);
		}
		return l;
	}
	public void DeserializeValuesFromArray(ValueSerialized[] values)
	{
		// Matches by name with the first match winning; options without a saved entry keep their
		// value, and saved entries with unknown names are ignored.
		foreach(Value o in options) {
			foreach(ValueSerialized v in values) {
				if(o.name == v.name) {
					o.v	= v.v;
					break;
				}
			}
		}
	}
	#endregion

	#region Combined, OnlyOne, ListWithMaster

	#region OptionsCombined
	public class OptionsCombined {
		Options.Value[] values;

		/// <summary>
		/// Static, so it is shared by every OptionsCombined; while one group is copying its value,
		/// change handlers of all groups return early.
		/// </summary>
		static bool 	freeze;

		public OptionsCombined(Options.Value[] _values)
		{
			values = _values;
			foreach(Options.Value v in values) {
				Options.Value _v = v;
				_v.change	+= delegate{OnValueChange(_v);};
			}
		}
		void OnValueChange(Options.Value value)
		{
			if(freeze) return;
			freeze	= true;

			// Example: turning one value on sets every value in the group to true, and the nested
			// change handlers return because freeze is set.
			bool change = value.v;
			for(int i = 0; i < values.Length; i++) {
				Options.Value o = values[i];
				o.v	= change;
			}
			freeze	= false;
		}
	}
	#endregion

	#region OptionsOnlyOne
	public class OptionsOnlyOne {
		Options.Value[] values;

		static bool 	freeze;

		public OptionsOnlyOne(params Options.Value[] _values)
		{
			values = _values;
			foreach(Options.Value v in values) {
				Options.Value _v = v;
				_v.change	+= delegate{OnValueChange(_v);};
			}
		}
		void OnValueChange(Options.Value value)
		{
			if(freeze) return;
			freeze	= true;

			// Only turning a value on acts; turning one off changes nothing else, so all can end
			// up off.
			if(value.v) {
				foreach(Options.Value o in values) {
					if(o != value) o.v = false;
				}
			}
			freeze	= false;
		}
	}
	#endregion

	#region OptionsListWithMaster
	public class OptionsListWithMaster {
		public bool autoEnableMaster;
		public bool autoDisableMaster;

		Options.Value 	master;
		Options.Value[] values;

		/// <summary>
		/// Copy of the list's values, refreshed on every list change and before the master clears
		/// the list, and restored when the master turns on.
		/// </summary>
		bool[] 		valuesSave;

		/// <summary>
		/// Unlike the static flags above, this freeze belongs to each instance.
		/// </summary>
		bool 		freeze;

		public OptionsListWithMaster(Options.Value _master, bool _autoEnableMaster, bool _autoDisableMaster, params Options.Value[] _values)
		{
			master		= _master;
			master.change	+= delegate{OnMasterValueChange(master);};

			autoEnableMaster	= _autoEnableMaster;
			autoDisableMaster	= _autoDisableMaster;

			values 		= _values;
			foreach(Options.Value v in values) {
				Options.Value _v = v;
				_v.change	+= delegate{OnValueChange(_v);};
			}
			valuesSave	= new bool[_values.Length];
			SaveValues();
		}

		void SaveValues()
		{
			for(int i = 0; i < values.Length; i++) {
				valuesSave[i]	= values[i].v;
			}
		}
		void LoadValues()
		{
			// With autoDisableMaster set, a saved state with nothing on is replaced by all on, so
			// turning the master on never restores an empty list.
			if(autoDisableMaster) {
				bool not_empty	= false;
				for(int i = 0; i < values.Length; i++) {
					if(valuesSave[i]) {
						not_empty	= true;
						break;
					}
				}
				if(!not_empty) {
					for(int i = 0; i < values.Length; i++) {
						valuesSave[i] = true;
					}
				}
			}
			for(int i = 0; i < values.Length; i++) {
				values[i].v	= valuesSave[i];
			}
		}

		void OnValueChange(Options.Value value)
		{
			if(freeze) return;
			freeze	= true;

			bool l_not_empty	= false;
			foreach(Options.Value o in values) {
				if(o.v) {
					l_not_empty	= true;
					break;
				}
			}
			// The master follows the list. While freeze is set, the master's own handler returns
			// early, so it neither saves nor clears the list here.
			if(l_not_empty && autoEnableMaster) {
				master.v	= true;
			}
			else if(!l_not_empty && autoDisableMaster) {
				master.v	= false;
			} 
			SaveValues();
			freeze	= false;
		}
		void OnMasterValueChange(Options.Value value)
		{
			if(freeze) return;
			freeze 	= true;
			// Master off saves the list and clears it; master on restores the saved list.
			if(!master.v) {
				SaveValues();
				foreach(Options.Value o in values) {
					o.v	= false;
				}
			}
			else {
				LoadValues();
			}
			freeze	= false;
		}
	}
	#endregion

	#endregion
}
