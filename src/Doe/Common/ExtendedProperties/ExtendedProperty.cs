using System;
using System.ComponentModel;

using Quest.Toad.SqlServer.Doe.Common.Enums;

namespace Quest.Toad.SqlServer.Doe.Common.ExtendedProperties
{
    /// <summary>
    ///  The class encapsulates an extended property of an object
    /// </summary>
    public sealed class ExtendedProperty : ICloneable
    {
        /// <summary>
        ///  Gets or sets the State for the ExtendedProperty
        /// </summary>
        /// 
        public EnumObjectState State
        {
            // Precondition: once state is Unspecified or Altered, SetInitialState must have run,
            // since the getter reads initProps. The comparison is ordinal, so changing only letter
            // case counts as altered.
            get {
                if (state == EnumObjectState.Unspecified ||
                    state == EnumObjectState.Altered)
                {  // set this only when actual state is unknown or currently altered
                   // otherwise it's the service's responsibiltity to set the correct state
                    bool propertiesMatch = (this.Name == initProps.Name &&
                                            this.Value == initProps.Value);
                    if (!propertiesMatch)
                    {
                        // The getter writes the field, so an Altered property reverts to Unchanged
                        // once Name and Value are edited back to the initial ones.
                        state = EnumObjectState.Altered;
                    }
                    else
                    {
                        state = EnumObjectState.Unchanged;
                    }
                }
                return state; 
            }
            set { state = value; }
        }
        
        /// <summary>
        /// A new property reports Added until State is set, and the getter then never touches
        /// initProps.
        /// </summary>
        private EnumObjectState state = EnumObjectState.Added;

        // determines if the property name was changed
        public bool IsNameChanged()
        {
            // Precondition: SetInitialState has run, otherwise initProps is null.
            return this.Name != initProps.Name;
        }
        
        /// <summary>
        /// Gets or sets the ClassIDs for a given ExtendedProperty.
        /// </summary>
        public EnumExtendedPropertyClassID ClassID
        {
            get { return classID; }
            set { classID = value; }
        }

        private EnumExtendedPropertyClassID classID;

        /// <summary>
        /// Gets or sets the Name for a given ExtendedProperty.
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; Edited(); }
        }

        private string name = String.Empty;

        /// <summary>
        /// Gets or sets the Value for a given ExtendedProperty.
        /// </summary>
        public string Value
        {
            get { return val; }
            set { val = value; Edited(); }
        }

        private string val = String.Empty;

        /// <summary>
        /// An edit of a loaded property leaves its state to be worked out from its initial values.
        /// </summary>
        private void Edited()
        {
            if (state == EnumObjectState.Unchanged && initProps != null)
                state = EnumObjectState.Altered;
        }

        /// <summary>
        /// Gets or sets the MinorID for a given ExtendedProperty.
        /// </summary>
        public int MinorID
        {
            get { return minorID; }
            set { minorID = value; }
        }
        private int minorID;

        [Browsable(false)]
        internal string ObjInfo
        {
            get { return objInfo;}
            set { objInfo = value;}
        }
        private string objInfo;
        private ExtendedProperty initProps;

        /// <summary>
        /// Captures the initial state of the extended property
        /// Initial state is used to detect whether the property name was changed.
        /// Note that some properties are modified by users in place thus leaving the propery name intact. In this case
        /// the initial state is updated automatically with current state by the StateChanged since it's
        /// the only event to detect such a change.
        /// </summary>
        public void SetInitialState()
        {
            // The snapshot holds only Name and Value, because Clone copies nothing else.
            initProps = (ExtendedProperty)Clone();
        }

        /// <summary>
        /// Returns initial state name or empty if not set
        /// </summary>
        public string InitialName
        {
            get
            {
                // Before SetInitialState there is no snapshot, so an empty name is returned.
                if (initProps != null)
                    return initProps.Name;
                else
                    return string.Empty;
            }

        }

        private ExtendedProperty beforeUpdate;

        // to be able to cancel edit of a property after user pressed ESC or 1-click edit of a property
        public void BeginUpdate()
        {
            // Saves Name and Value only; CancelUpdate restores exactly these two.
            beforeUpdate = Clone() as ExtendedProperty;
        }

        public void CancelUpdate()
        {
            // Without a prior BeginUpdate this does nothing; the snapshot is kept, so repeated
            // cancels restore the same values.
            if (beforeUpdate != null)
            {
                Name = beforeUpdate.Name;
                Value = beforeUpdate.Value;
            }
        }

        #region ICloneable Members

        /// <summary>
        /// Copies only Name and Value; ClassID, MinorID, ObjInfo, State and both snapshots keep
        /// their defaults, so a clone's State is Added.
        /// </summary>
        public object Clone()
        {
            var ep = new ExtendedProperty
                         {
                             Name = Name,
                             Value = Value
                         };
            
            return ep;
        }

        #endregion
    }
}
