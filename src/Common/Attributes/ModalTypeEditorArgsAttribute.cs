using System;
using Quest.Toad.SqlServer.Doe.Common.Enums;

namespace Quest.Toad.SqlServer.Common.Attributes {
    /// <summary>
    /// Only one instance may be applied per member, and subclasses of an annotated class inherit
    /// it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public sealed class ModalTypeEditorArgsAttribute : Attribute {
        private readonly string sContextPropertyName;
        private readonly string sReturnValuePropertyName;
        private readonly string sConnectionPropertyName;
        private readonly string sBehaviorPropertyName;
        private readonly EnumModalTypeEditorBehavior enumModalTypeEditorBehavior;
        private readonly string sMethodName;

        /// <summary>
        /// Constructs the ModalTypeEditorAttribute instance.
        /// </summary>
        /// <param name="sContextPropertyName">Name of the specified context proeprty. Values in the context 
        /// should be initialized before Editor gets opened.</param>

        public ModalTypeEditorArgsAttribute(string sContextPropertyName)
            : this(sContextPropertyName, String.Empty) {
        }

        /// <summary>
        /// Constructs the ModalTypeEditorAttribute instance.
        /// </summary>
        /// <param name="sContextPropertyName">Name of the specified context proeprty. Values in the context 
        /// should be initialized before Editor gets opened.</param>
        /// <param name="sReturnValuePropertyName">Name of the specified returnValue property.</param>

        public ModalTypeEditorArgsAttribute(string sContextPropertyName, string sReturnValuePropertyName)
            : this(sContextPropertyName, sReturnValuePropertyName, String.Empty) {
        }

        /// <summary>
        /// Constructs the ModalTypeEditorAttribute instance.
        /// </summary>
        /// <param name="sContextPropertyName">Name of the specified context proeprty. Values in the context 
        /// should be initialized before Editor gets opened.</param>
        /// <param name="sReturnValuePropertyName">Name of the specified returnValue property.</param>
        /// <param name="sConnectionPropertyName">Name of the specified connectionValue property.</param>
        public ModalTypeEditorArgsAttribute(string sContextPropertyName, string sReturnValuePropertyName, string sConnectionPropertyName)
            : this(sContextPropertyName, sReturnValuePropertyName, sConnectionPropertyName, EnumModalTypeEditorBehavior.None) {
        }

        /// <summary>
        /// Behavior is left at its default here, and only the behavior property name is recorded.
        /// </summary>
        public ModalTypeEditorArgsAttribute(string sContextPropertyName, string sReturnValuePropertyName, string sConnectionPropertyName, string sBehaviorPropertyName)
            {
            this.sContextPropertyName = sContextPropertyName;
            this.sReturnValuePropertyName = sReturnValuePropertyName;
            this.sConnectionPropertyName = sConnectionPropertyName;
            this.sBehaviorPropertyName = sBehaviorPropertyName;
        }

        /// <summary>
        /// Leaves the behavior property name and method name unset (null), so callers must check
        /// for null rather than empty.
        /// </summary>
        public ModalTypeEditorArgsAttribute(string sContextPropertyName, string sReturnValuePropertyName, string sConnectionPropertyName, EnumModalTypeEditorBehavior behavior)
        {
            this.sContextPropertyName = sContextPropertyName;
            this.sReturnValuePropertyName = sReturnValuePropertyName;
            this.sConnectionPropertyName = sConnectionPropertyName;
            this.enumModalTypeEditorBehavior = behavior;
        }

        /// <summary>
        /// The second argument is a method name, not a return value property; the return value and
        /// connection names stay null with this overload.
        /// </summary>
        public ModalTypeEditorArgsAttribute(string sContextPropertyName, string sMethodName, EnumModalTypeEditorBehavior behavior)
        {
            this.sContextPropertyName = sContextPropertyName;
            this.enumModalTypeEditorBehavior = behavior;
            this.sMethodName = sMethodName;
        }

        /// <summary>
        /// Specified Context property name.
        /// </summary>
        public string ContextPropertyName {
            get {
                return sContextPropertyName;
            }
        }

        /// <summary>
        /// Specified returnValue property name.
        /// </summary>
        public string ReturnValuePropertyName {
            get {
                return sReturnValuePropertyName;
            }
        }

        /// <summary>
        /// Specified connectionValue property name.
        /// </summary>
        public string ConnectionPropertyName {
            get {
                return sConnectionPropertyName;
            }
        }

        /// <summary>
        /// Specified behavior attribute property name.
        /// </summary>
        public string BehaviorPropertyName {
            get {
                return sBehaviorPropertyName;
            }
        }

        /// <summary>
        /// Holds the enum default when the constructor taking a behavior property name was used.
        /// </summary>
        public EnumModalTypeEditorBehavior Behavior {
            get {
                return enumModalTypeEditorBehavior;
            }
        }

        /// <summary>
        /// Null unless the three-argument overload taking a method name was used.
        /// </summary>
        public string MethodName {
            get {
                return sMethodName;
            }
        }
    }
}
