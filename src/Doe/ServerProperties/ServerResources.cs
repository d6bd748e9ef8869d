/*
 * The constructor copies the struct and derives the two automatic flags from zero counts.
 * Switching a flag on zeroes its count and updates editability at once. CalculateVisible shows the
 * 33–64 processor masks only for a version with Major of 9 or more and a ProcessorsNumber above
 * 32, so ProcessorsNumber must be set before visibility is computed. CloneDeep rebuilds the object
 * through the constructor and then copies the state that the constructor cannot rebuild.
 */
using System;
using System.ComponentModel;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Common.Converters;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.Db;

namespace Quest.Toad.SqlServer.Doe.ServerProperties
{
    /// <summary>
    /// Property-grid wrapper over ServerResourcesStruct (processors, parallelism, worker threads
    /// and memory); each setter writes only the matching field of the private struct copy, and
    /// the caller reads the edited result back through ServerResourcesStructVal.
    /// </summary>
    public sealed class ServerResources : BaseGlobalizedObject, ICloneable
    {
        /// <summary>
        /// These strings equal the names of the properties below and are what CalculateVisible and
        /// CalculateEditable pass to SetVisible and SetEditable, so renaming a property means
        /// changing its constant too.
        /// </summary>
        public const string AffinityMaskCPU64_PropertyName = "AffinityMaskCPU64";
        public const string AffinityMaskIO64_PropertyName = "AffinityMaskIO64";
        public const string MaxWorkerThreads_PropertyName = "MaxWorkerThreads";
        public const string MaxDegreeParallelism_PropertyName = "MaxDegreeParallelism";

        private DatabaseVersion _databaseVersion;
        private ServerResourcesStruct _serverResourcesStruct = ServerResourcesStruct.Default;
        private EnumActionType _actionType = EnumActionType.Create;
        /// <summary>
        /// Stays 0 until ProcessorsNumber is set, and while it is 0 the 33–64 masks stay hidden.
        /// </summary>
        private int _nProcessorsNumber;

        /// <summary>
        /// A zero in the struct means "let the server decide"; these flags keep the choice, so a
        /// zero typed while the flag is off is reported as an error by the form.
        /// </summary>
        private bool _bUseWorkerThreadsAuto;
        private bool _bUseAllParallelism;

        public ServerResources(ServerResourcesStruct serverResourcesStruct, EnumActionType actionType, DatabaseVersion databaseVersion)
        {
            DefaultVisible = true;
            DefaultEditable = true;

            _actionType = actionType;
            _serverResourcesStruct = serverResourcesStruct;
            _databaseVersion = databaseVersion;

            // Example: MaxWorkerThreads 0 gives a flag of true, while MaxWorkerThreads 255 gives
            // false. MaxDegreeParallelism is handled the same way.
            _bUseWorkerThreadsAuto = serverResourcesStruct.MaxWorkerThreads == 0;
            _bUseAllParallelism = serverResourcesStruct.MaxDegreeParallelism == 0;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public ServerResourcesStruct ServerResourcesStructVal
        {
            // Returned by value: edits must go through the property setters.
            get { return _serverResourcesStruct; }
        }

        [Browsable(false)]
        public EnumActionType ActionType
        {
            get { return _actionType; }
        }

        /// <summary>
        /// Number of processors of the server, as the server reports it.
        /// </summary>
        [Browsable(false)]
        public int ProcessorsNumber
        {
            get { return _nProcessorsNumber; }
            // This setter does not call CalculateVisible itself, so the count has to be in place
            // before visibility is computed for the 64-bit masks to appear.
            set { _nProcessorsNumber = value; }
        }

        /// <summary>
        /// PropertyOrder values set the grid order across categories, not the declaration order.
        /// UseWorkerThreadsAuto (50) and MaxWorkerThreads (60) appear between AffinityMaskIO64 (40)
        /// and BoostServerPriority (70), even though they are declared further down.
        /// </summary>
        [PropertyOrder(10)]
        [GlobalizedCategory("Processor")]
        [GlobalizedName("Processor affinity mask")]
        [GlobalizedDescription("Bit mask of the processors SQL Server threads may run on; 0 lets the operating system choose.")]
        public Int32 AffinityMaskCPU
        {
            // Getters read through ServerResourcesStructVal, but every setter assigns the field
            // _serverResourcesStruct. A change made through the property would land on the
            // returned copy and be lost.
            get { return ServerResourcesStructVal.AffinityMaskCPU; }
            set
            {
                // An equal value is never written, which leaves the field just as an assignment
                // would.
                if (ServerResourcesStructVal.AffinityMaskCPU != value)
                    _serverResourcesStruct.AffinityMaskCPU = value;
            }
        }

        [PropertyOrder(20)]
        [GlobalizedCategory("Processor")]
        [GlobalizedName("I/O affinity mask")]
        [GlobalizedDescription("Bit mask of the processors that run SQL Server disk I/O; 0 lets the operating system choose.")]
        public Int32 AffinityMaskIO
        {
            get { return ServerResourcesStructVal.AffinityMaskIO; }
            set
            {
                if (ServerResourcesStructVal.AffinityMaskIO != value)
                    _serverResourcesStruct.AffinityMaskIO = value;
            }
        }

        [PropertyOrder(30)]
        [GlobalizedCategory("Processor")]
        [GlobalizedName("Processor affinity mask (processors 33-64)")]
        [GlobalizedDescription("Bit mask of processors 33 to 64 that SQL Server threads may run on.")]
        public Int32 AffinityMaskCPU64
        {
            // When CalculateVisible hides this property, its value is still kept in the struct and
            // copied by CloneDeep.
            get { return ServerResourcesStructVal.AffinityMaskCPU64; }
            set
            {
                if (ServerResourcesStructVal.AffinityMaskCPU64 != value)
                    _serverResourcesStruct.AffinityMaskCPU64 = value;
            }
        }

        [PropertyOrder(40)]
        [GlobalizedCategory("Processor")]
        [GlobalizedName("I/O affinity mask (processors 33-64)")]
        [GlobalizedDescription("Bit mask of processors 33 to 64 that run SQL Server disk I/O.")]
        public Int32 AffinityMaskIO64
        {
            get { return ServerResourcesStructVal.AffinityMaskIO64; }
            set
            {
                if (ServerResourcesStructVal.AffinityMaskIO64 != value)
                    _serverResourcesStruct.AffinityMaskIO64 = value;
            }
        }

        [PropertyOrder(70)]
        [GlobalizedCategory("Processor")]
        [GlobalizedName("Boost SQL Server priority")]
        [GlobalizedDescription("Runs SQL Server at a higher scheduling priority than other processes on the computer.")]
        [Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter(typeof(BoolConverter))]
        public bool BoostServerPriority
        {
            get { return ServerResourcesStructVal.BoostServerPriority; }
            set
            {
                if (ServerResourcesStructVal.BoostServerPriority != value)
                    _serverResourcesStruct.BoostServerPriority = value;
            }
        }

        [PropertyOrder(80)]
        [GlobalizedCategory("Processor")]
        [GlobalizedName("Use Windows fibers (lightweight pooling)")]
        [GlobalizedDescription("Schedules SQL Server work on fibers instead of threads.")]
        [Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter(typeof(BoolConverter))]
        public bool LightweightPooling
        {
            get { return ServerResourcesStructVal.LightweightPooling; }
            set
            {
                if (ServerResourcesStructVal.LightweightPooling != value)
                    _serverResourcesStruct.LightweightPooling = value;
            }
        }

        [PropertyOrder(110)]
        [GlobalizedCategory("Parallelism")]
        [GlobalizedName("Cost threshold for parallelism")]
        [GlobalizedDescription("Estimated cost above which the query optimizer considers a parallel plan.")]
        public Int32 CostThresholdParallelism
        {
            get { return ServerResourcesStructVal.CostThresholdParallelism; }
            set
            {
                if (ServerResourcesStructVal.CostThresholdParallelism != value)
                    _serverResourcesStruct.CostThresholdParallelism = value;
            }
        }

        [PropertyOrder(200)]
        [GlobalizedCategory("Memory")]
        [GlobalizedName("Minimum server memory (MB)")]
        [GlobalizedDescription("Memory SQL Server keeps once it has acquired it.")]
        public Int32 MinServerMemory
        {
            get { return ServerResourcesStructVal.MinServerMemory; }
            set
            {
                // No range check is made here. Any Int32, negative included, is stored as given,
                // and so is a minimum above MaxServerMemory.
                if (ServerResourcesStructVal.MinServerMemory != value)
                    _serverResourcesStruct.MinServerMemory = value;
            }
        }

        [PropertyOrder(210)]
        [GlobalizedCategory("Memory")]
        [GlobalizedName("Maximum server memory (MB)")]
        [GlobalizedDescription("Upper limit of the memory the buffer pool may use.")]
        public Int32 MaxServerMemory
        {
            get { return ServerResourcesStructVal.MaxServerMemory; }
            set
            {
                if (ServerResourcesStructVal.MaxServerMemory != value)
                    _serverResourcesStruct.MaxServerMemory = value;
            }
        }

        [PropertyOrder(220)]
        [GlobalizedCategory("Memory")]
        [GlobalizedName("Minimum memory per query (KB)")]
        [GlobalizedDescription("Memory allocated to each query for its execution.")]
        public Int32 MinQueryMemory
        {
            get { return ServerResourcesStructVal.MinQueryMemory; }
            set
            {
                if (ServerResourcesStructVal.MinQueryMemory != value)
                    _serverResourcesStruct.MinQueryMemory = value;
            }
        }

        [PropertyOrder(230)]
        [GlobalizedCategory("Memory")]
        [GlobalizedName("Reserve physical memory for SQL Server")]
        [GlobalizedDescription("Reserves physical memory equal to the server memory setting.")]
        [Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter(typeof(BoolConverter))]
        public bool SetMemoryWorkingSet
        {
            get { return ServerResourcesStructVal.SetMemoryWorkingSet; }
            set
            {
                if (ServerResourcesStructVal.SetMemoryWorkingSet != value)
                    _serverResourcesStruct.SetMemoryWorkingSet = value;
            }
        }

        [PropertyOrder(50)]
        [GlobalizedCategory("Threads")]
        [GlobalizedName("Automatically configure the number of worker threads")]
        [GlobalizedDescription("Lets SQL Server choose the number of worker threads.")]
        [Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter(typeof(BoolConverter))]
        public bool UseWorkerThreadsAuto
        {
            get { return _bUseWorkerThreadsAuto; }
            set
            {
                // Switching on sets MaxWorkerThreads to 0. Switching off changes no count and only
                // makes the count editable. Example: with auto on the count is 0 and read-only;
                // turning auto off leaves 0 in place until a number is typed.
                _bUseWorkerThreadsAuto = value;
                if (value)
                    _serverResourcesStruct.MaxWorkerThreads = 0;
                // Called here so MaxWorkerThreads becomes read-only or editable as soon as the
                // flag changes.
                CalculateEditable();
            }
        }

        [PropertyOrder(60)]
        [GlobalizedCategory("Threads")]
        [GlobalizedName("The number of threads to use")]
        [GlobalizedDescription("Number of worker threads available to SQL Server processes.")]
        public Int32 MaxWorkerThreads
        {
            // This setter never touches _bUseWorkerThreadsAuto. Typing 0 by hand leaves the flag
            // off, which is the case the class summary describes.
            get { return ServerResourcesStructVal.MaxWorkerThreads; }
            set
            {
                if (ServerResourcesStructVal.MaxWorkerThreads != value)
                    _serverResourcesStruct.MaxWorkerThreads = value;
            }
        }

        [PropertyOrder(90)]
        [GlobalizedCategory("Parallelism")]
        [GlobalizedName("Use all processors in parallel plan execution")]
        [GlobalizedDescription("Lets a parallel plan use every available processor.")]
        [Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter(typeof(BoolConverter))]
        public bool UseAllParallelism
        {
            get { return _bUseAllParallelism; }
            set
            {
                // Example: with MaxDegreeParallelism at 4, switching this on makes it 0. Switching
                // it off again keeps 0 and does not bring back 4.
                _bUseAllParallelism = value;
                if (value)
                    _serverResourcesStruct.MaxDegreeParallelism = 0;
                CalculateEditable();
            }
        }

        [PropertyOrder(100)]
        [GlobalizedCategory("Parallelism")]
        [GlobalizedName("The number of processors to use in parallel plan execution")]
        [GlobalizedDescription("Maximum number of processors a parallel plan may use.")]
        public Int32 MaxDegreeParallelism
        {
            get { return ServerResourcesStructVal.MaxDegreeParallelism; }
            set
            {
                if (ServerResourcesStructVal.MaxDegreeParallelism != value)
                    _serverResourcesStruct.MaxDegreeParallelism = value;
            }
        }

        #region BaseGlobalizedObject
        /// <summary>
        /// The masks for processors 33 to 64 exist only on servers with more than 32 processors.
        /// </summary>
        protected override void CalculateVisible()
        {
            // Example: Major 10 with 48 processors shows both masks. Major 8, exactly 32
            // processors, or a null version hides them.
            bool isVisible = _databaseVersion != null && _databaseVersion.Major >= 9 && _nProcessorsNumber > 32;
            SetVisible(AffinityMaskCPU64_PropertyName, isVisible);
            SetVisible(AffinityMaskIO64_PropertyName, isVisible);
        }

        /// <summary>
        /// A count typed by hand is editable only while the automatic choice is off.
        /// </summary>
        protected override void CalculateEditable()
        {
            // Editability depends only on the two flags, never on the current counts.
            SetEditable(MaxWorkerThreads_PropertyName, !_bUseWorkerThreadsAuto);
            SetEditable(MaxDegreeParallelism_PropertyName, !_bUseAllParallelism);
        }
        #endregion

        #region Clone
        public object Clone()
        {
            // Delegates to CloneDeep, so both ways of cloning give the same full copy.
            return CloneDeep();
        }

        public override BaseGlobalizedObject CloneDeep()
        {
            // The constructor derives the flags again from the zeros. The assignments below
            // overwrite them so a flag that differs from that test survives, for example auto
            // switched off while the count is still 0.
            ServerResources serverResources = new ServerResources(ServerResourcesStructVal, _actionType, _databaseVersion);
            // The processor count is not a constructor argument, so it is copied here so the clone
            // shows the same masks.
            serverResources._nProcessorsNumber = _nProcessorsNumber;
            serverResources._bUseWorkerThreadsAuto = _bUseWorkerThreadsAuto;
            serverResources._bUseAllParallelism = _bUseAllParallelism;
            return serverResources;
        }
        #endregion
    }
}
