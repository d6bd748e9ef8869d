/*
 * Gives property-grid objects per-property visibility and read-only state, name-based value
 * setting through type converters, a validation event, deep cloning and binding to a single owning
 * thread. Visibility and editability come from two name-to-bool tables with default fallbacks,
 * refreshed by the CalculateVisible and CalculateEditable hooks each time the filtering base asks
 * about a property. Most public members first call VerifyAccess, which checks the caller against
 * the dispatcher captured by an internal DependencyObject. SwitchToCurrentSyncContext replaces
 * that object to hand ownership to the calling thread, and BringToCurrentThread does this across
 * nested objects found by reflection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Threading;
using System.Windows;
using Quest.Toad.Gui;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Common.Converters;
using Quest.Toad.SqlServer.Doe.Utils.Interfaces;
using Quest.Toad.SqlServer.Common.Attributes;
using Torritix.Common.Attributes;

namespace Quest.Toad.SqlServer.Doe.Base
{
	/// <summary>
	/// Derived classes override CalculateVisible and CalculateEditable to fill the tables before
	/// the filter queries run.
	/// </summary>
	public abstract class BaseGlobalizedObject : FilteredObject, IEditable, IValueValidatingInvoker, IValueValidating, IPropertiesComparable{  
		#region fields and consts

		/// <summary>
		/// A DependencyObject records the dispatcher of the thread that creates it, so this object
		/// belongs to its constructing thread until SwitchToCurrentSyncContext replaces the
		/// checker.
		/// </summary>
		DependencyObject _doThreadAffinityChecker = new DependencyObject();
		bool _multiThreadAccessProtectionIsOn = true;

		/// <summary>
		/// One static key serves every instance, but each instance keeps its own handler list in
		/// Events.
		/// </summary>
		private static readonly object _s_oValidatingEventKey = new object();
		private IList<string> _ilstCompareIgnorePropertiesNames;  
		/// <summary>
		/// Property names absent from this table fall back to DefaultVisible.
		/// </summary>
		private Hashtable _hashVisible;
		private Hashtable _hashEditable;
		private static IList<string> s_ilstCompareIgnorePropertiesNames_BaseGlobalizedObject = null;

		/// <summary>
		/// Null means never set, which Editable reports as true.
		/// </summary>
		bool? _bnEditable = null;

		/// <summary>
		/// Both defaults start false, so a property with no table entry is hidden and read-only
		/// until a default or entry is set.
		/// </summary>
		bool _byDefaultVisible;
		bool _byDefaultEditable;
		ScriptOptions _scriptOptions;
		#endregion fields and consts

		#region constructors
		public BaseGlobalizedObject()
		{
			_hashVisible = new Hashtable();
			_hashEditable = new Hashtable();
		}

		#endregion constructors

		#region common public properties
		
		[Browsable(false)]
		public bool MultiThreadAccessProtectionIsOn
		{
			get { return _multiThreadAccessProtectionIsOn; }
			set {_multiThreadAccessProtectionIsOn = value;}
		}

		[Browsable(false)]
		public bool DefaultVisible { get { return _byDefaultVisible; } set{  _byDefaultVisible = value; }}

		[Browsable(false)]
		public bool DefaultEditable {get { return _byDefaultEditable; } set{ _byDefaultEditable = value; } }

		[CompareIgnore]
		[Browsable( false )]
		public ScriptOptions ScriptOptions
		{
			get 
			{
				VerifyAccess();

				// Created lazily on first read, so CloneDeep creates options on the source if it
				// had none.
				if(null == _scriptOptions )
				{
					_scriptOptions = ScriptOptions.GetScriptOptionsForDOE( null );
				}
				return _scriptOptions; 
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				VerifyAccess();
				_scriptOptions = value;
			}
		}

		[Browsable(false)]
		public virtual bool Editable { get { return _bnEditable ?? true; } [System.Diagnostics.DebuggerStepThrough] set { _bnEditable = value; } }
		#endregion common public properties

		#region setters and getters for valuse
		
		public void SetValue( string sPropertyName, object oValue )
		{
			VerifyAccess();

			PropertyDescriptor oDescriptor = GetProperties()[sPropertyName];
			// For a read-only descriptor the call does nothing.
			if( !oDescriptor.IsReadOnly )
			{
				TypeDescriptorContext oContext = null;

				// The converter turns the given value, such as a string typed into a grid, into
				// the property type using the current culture, and the context lets it see this
				// instance and descriptor.
				if(oDescriptor.Converter != null)
				{
					oContext = new TypeDescriptorContext (this, oDescriptor);

					oValue = oDescriptor.Converter.ConvertFrom
						(
						oContext,
						System.Threading.Thread.CurrentThread.CurrentCulture,
						oValue );
				}

				oDescriptor.SetValue( this, oValue );

				// Change notification is raised only when a converter ran and a context was built.
				if(null != oContext) ((ITypeDescriptorContext)oContext).OnComponentChanged();
			}
		}

		#endregion setters and gettera for values
		#region IEditable

		public virtual void ActivatePropertiesValidator()
		{
			
		}
		#endregion IEditable

		#region BaseGlobalizedObject: IValueValidating

		public event ValidateValue ValueValidating
		{
			add{Events.AddHandler(_s_oValidatingEventKey, value);}
			remove{Events.RemoveHandler(_s_oValidatingEventKey, value);}
		}

		string IValueValidatingInvoker.ValueValidatingInvoke(object oSender, string sValueName, ref object oValueActual, object oValueOld, CancelEventArgs cancelEventArgs)
		{
			string sMessage = null;
			// With several handlers, the multicast call returns the last handler's message; with
			// none, null is returned.
			ValidateValue valueValidating = (ValidateValue)Events[_s_oValidatingEventKey];
			if(valueValidating != null)
			{
				sMessage = valueValidating(oSender, sValueName, ref oValueActual, oValueOld, cancelEventArgs);
			}
			return sMessage;
		}
		#endregion BaseGlobalizedObject: IValueValidating

		public virtual void SetVisible(string propertyName, bool value)
		{ 
			if(_hashVisible.ContainsKey(propertyName))
				_hashVisible[propertyName] = value;
			else _hashVisible.Add(propertyName, value);
		}

		public virtual void SetEditable(string propertyName, bool value)
		{
			if(_hashEditable.ContainsKey(propertyName))
				_hashEditable[propertyName] = value;
			else _hashEditable.Add(propertyName, value);
		}

		public virtual bool GetVisible(string propertyName)
		{
			return _hashVisible.ContainsKey(propertyName) ? (bool)_hashVisible[propertyName] : DefaultVisible; 
		}

		/// <summary>
		/// A property is editable only when both the object-wide Editable flag and its table entry
		/// or default allow it.
		/// </summary>
		public virtual bool GetEditable(string propertyName)
		{ 
			bool bIsEditable = false; 

			if(Editable)
			{
				bIsEditable = _hashEditable.ContainsKey(propertyName) ? (bool)_hashEditable[propertyName] : DefaultEditable;
			}

			return bIsEditable; 
		}

		/// <summary>
		/// The keys are copied first because assigning through the indexer while enumerating Keys
		/// would throw; only names already in the table change, and others still use the default.
		/// </summary>
		public virtual void SetEditableAll(bool visible)
		{
			ArrayList arr = new ArrayList();
			foreach(object val in _hashEditable.Keys)
				arr.Add(val);

			foreach(object val in arr)
				_hashEditable[val] = visible;
		}

		public virtual void SetVisibleAll(bool visible)
		{
			ArrayList arr = new ArrayList();
			foreach(object val in _hashVisible.Keys)
				arr.Add(val);

			foreach(object val in arr)
				_hashVisible[val] = visible;
		}

		/// <summary>
		/// Called for each property, so the hook recomputes the table before every lookup.
		/// </summary>
		protected override bool PropertyFilter(PropertyDescriptor oProp)
		{
			CalculateVisible();
			return GetVisible(oProp.Name);
		}

		/// <summary>
		/// True forces the property read-only, the inverse of GetEditable.
		/// </summary>
		protected override bool ForceReadOnly(PropertyDescriptor oProp)
		{
			CalculateEditable();
			return !GetEditable( oProp.Name );
		}

		protected virtual void CalculateVisible() {}

		protected virtual void CalculateEditable(){}

		public virtual EditorData GetEditValuesList(string propertyName)
		{
			return null;
		}

		public void OnPropertiesUpdated()
		{
			VerifyAccess();
			base.OnPropertiesUpdated(this, null);
		}

		#region SecurityISafeSerializable Members
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable( false )]
		[CompareIgnore]
		public virtual IList<string> CompareIgnorePropertiesNames
		{
			get
			{
				// Without an override, every instance caches the same static list of names that
				// AttributesUtils returns for this type.
				if(null == _ilstCompareIgnorePropertiesNames)
				{ 
					_ilstCompareIgnorePropertiesNames = CompareIgnorePropertiesNames_BaseGlobalizedObject;
				}

				return _ilstCompareIgnorePropertiesNames;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable( false )]
		private static IList<string> CompareIgnorePropertiesNames_BaseGlobalizedObject
		{
			get
			{
				if( s_ilstCompareIgnorePropertiesNames_BaseGlobalizedObject == null )
				{
					s_ilstCompareIgnorePropertiesNames_BaseGlobalizedObject = AttributesUtils.GetIgnoredPropertyNames( typeof( BaseGlobalizedObject ) );
				}
				return s_ilstCompareIgnorePropertiesNames_BaseGlobalizedObject;
			}
		}

		#endregion

		#region clone

		public virtual BaseGlobalizedObject CloneDeep()
		{
			// MemberwiseClone shares reference fields, so the tables and script options are
			// replaced below; the thread checker stays shared, binding the clone to the same
			// owning thread.
			BaseGlobalizedObject baseGlobalizedObjectClone = (BaseGlobalizedObject)base.MemberwiseClone();

			// The new tables hold the same name-to-bool pairs, so later changes on either object
			// do not affect the other.
			baseGlobalizedObjectClone._hashVisible = new Hashtable(_hashVisible);
			baseGlobalizedObjectClone._hashEditable = new Hashtable(_hashEditable);
			baseGlobalizedObjectClone.ScriptOptions = ScriptOptions.CloneDeep();

			// Runs after the tables are copied, then copies property values according to the
			// clone's runtime type.
			baseGlobalizedObjectClone.AssingAllPropertiesFrom(this);

			return baseGlobalizedObjectClone;
		}

		public virtual void AssingAllPropertiesFrom(BaseGlobalizedObject baseGlobalizedObjectTemplate)
		{
			// Both objects must be accessible from the calling thread, or this throws before any
			// copying.
			VerifyAccess();
			baseGlobalizedObjectTemplate.VerifyAccess();
			DoeUtils.CopyProperties( baseGlobalizedObjectTemplate, this, GetType() );
		}
		#endregion clone

		#region IPropertiesComparable Members

		/// <summary>
		/// Only the object-wide editable flag is copied; input of another type changes nothing, and
		/// the result is true in both cases.
		/// </summary>
		public virtual bool AssignFrom( GlobalizedObject globalizedObject)
		{
			VerifyAccess();
			BaseGlobalizedObject baseGlobalizedObject = globalizedObject as BaseGlobalizedObject;
			if( null != baseGlobalizedObject )
			{
				_bnEditable = baseGlobalizedObject._bnEditable;
			}

			return true;
		}

		#endregion

		#region thread affinity
		[Browsable( false )]
		public Dispatcher Dispatcher
		{
			get
			{
				return _doThreadAffinityChecker.Dispatcher;
			}
		}

		public bool CheckAccess()
		{
			return _doThreadAffinityChecker.CheckAccess();
		}

		public void VerifyAccess()
		{
			// When protection is off, any thread may use the object without a check; a checker
			// without a dispatcher has no thread to check against.
			if (MultiThreadAccessProtectionIsOn && _doThreadAffinityChecker.Dispatcher != null)
			{
				_doThreadAffinityChecker.VerifyAccess();
			}
		}

		[ThreadSafe( "Called to pass instance owning to the current thread" )]
		public void SwitchToCurrentSyncContext()
		{
			// Only a thread that does not already own the object may take it over.
			if(CheckAccess())
			{
				throw new InvalidOperationException("BaseGlobalizedObject.SwitchToCurrentSyncContext() called from current instance synchronization context");
			}

			// The new checker is created on the calling thread, so afterwards that thread passes
			// VerifyAccess and the previous owner fails it.
			System.Threading.Interlocked.Exchange<DependencyObject>(ref _doThreadAffinityChecker, new DependencyObject());
		}

		public void BringToCurrentThread()
		{
			List<object> processedList = new List<object>();
			BringToCurrentThread(processedList);
		}

		/// <summary>
		/// processedList records visited objects so that cycles between nested objects end instead
		/// of recursing forever.
		/// </summary>
		private void BringToCurrentThread(List<object> processedList)
		{
			// we have seen recursion before, so we need the below statement
			if (processedList.Contains(this))
				return;  //we've already processed this object
			processedList.Add(this);

			// Switching only when not owned avoids the exception SwitchToCurrentSyncContext throws
			// for the owning thread.
			if (!CheckAccess())
			{
				SwitchToCurrentSyncContext();
			}

			// Check our fields to see if there are other BaseGlobalizedObjects
			FieldInfo[] fields = GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance);
			foreach (FieldInfo field in fields)
			{
				BaseGlobalizedObject value = field.GetValue(this) as BaseGlobalizedObject;
				if (value != null)
				{
					// field is a BaseGlobalizedObject, so bring it back
					value.BringToCurrentThread(processedList);
				}
				else
				{
					// Only direct items of a collection are checked; items inside nested
					// collections are not visited.
					IEnumerable enumerable =  field.GetValue(this) as IEnumerable;
					if (enumerable != null)
					{
						// field is an ienumerable, so check its objects
						foreach (Object enumObj in enumerable)
						{
							BaseGlobalizedObject baseGlobalizedObj = enumObj as BaseGlobalizedObject;
							if (baseGlobalizedObj != null)
							{
								// item is a BaseGlobalizedObject, so bring it back
								baseGlobalizedObj.BringToCurrentThread(processedList);
							}
						}
					}
				}
			}
		}
		#endregion
	}
}
