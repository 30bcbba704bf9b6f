internal partial class Module1
{
    /// <summary>
    /// Each static in this class is marked FixedAddressValueType, so its storage stays at one
    /// address for the life of the domain and native code can hold a pointer to it.
    /// ResetProgressState1 sets this field back to NotStarted.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static CrtImplementationDetails.Progress.State progressState1;
    /// <summary>
    /// ClearInitFlag sets this back to false.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static bool initFlag;
    /// <summary>
    /// ResetProgressState2 sets this back to NotStarted.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static CrtImplementationDetails.Progress.State progressState2;
    /// <summary>
    /// ResetProgressState3 sets this back to NotStarted.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static CrtImplementationDetails.Progress.State progressState3;
    /// <summary>
    /// OnDomainUnload swaps this to 1 with Interlocked.Exchange and runs its body only if the old
    /// value was 0. The unload work therefore runs at most once until ClearUninitializerRan sets it
    /// back to 0.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static int uninitializerRan;
    /// <summary>
    /// While this is 0, OnDomainUnload does nothing at all. ClearUninitializerRegistered sets it to
    /// 0.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static int uninitializerRegistered;
    /// <summary>
    /// ResetProgressState4 sets this back to NotStarted.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static CrtImplementationDetails.Progress.State progressState4;
    /// <summary>
    /// Entry capacity of the app-domain exit table. _initatexit_app_domain sets it to 32 for a
    /// 256-byte buffer, which is 32 entries of 8 bytes each in a 64-bit process.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static ulong __exit_list_size_app_domain;
    /// <summary>
    /// Holds the table start only in the form EncodePointer returned. Anything reading it must pass
    /// it through DecodePointer first.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitbegin_app_domain;
    /// <summary>
    /// Starts equal to the begin pointer, which marks the table as empty. Both are set from the
    /// same encoded value.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitend_app_domain;
    /// <summary>
    /// Counts outstanding lock references. AcquireLockReference resets it to 0 whenever it creates
    /// a new lock object and then adds one. ReleaseLockReference subtracts one.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static int lockRefCount;
    /// <summary>
    /// Raw GCHandle value stored as a pointer, with null meaning no handle. GetLockHandleValue
    /// rebuilds the handle from it, and SetLockObject clears it before calling aec.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static unsafe void* lockHandle;

    /// <summary>
    /// Reverses EncodePointer. The reliability contract lets it be called inside constrained
    /// execution regions.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("KERNEL32.dll", EntryPoint = "DecodePointer")]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Security.SecurityCritical]
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    public static extern unsafe void* DecodePointer(void* Ptr);
    /// <summary>
    /// Returns the encoded form of a null pointer from the C runtime.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("MSVCR100.dll", EntryPoint = "_encoded_null", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Security.SecurityCritical]
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* _encoded_null();
    /// <summary>
    /// _initatexit_m and _initatexit_app_domain use this to store their exit-table start pointers
    /// in encoded form.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("KERNEL32.dll", EntryPoint = "EncodePointer")]
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    [System.Security.SecurityCritical]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* EncodePointer(void* Ptr);
    /// <summary>
    /// The externs from here down take and return raw native pointers. Nothing on the managed side
    /// checks those pointers or the index arguments, so callers must pass live objects and in-range
    /// values.
    /// </summary>
    internal static extern unsafe void ContainerBaseOrphanAll(std._Container_base0* p0);
    /// <summary>
    /// The verbatim @ lets the C# keyword serve as a method name. The native allocation it returns
    /// is released through delete.
    /// </summary>
    internal static extern unsafe void* @new(ulong p0);
    internal static extern int __CxxQueryExceptionSize();
    internal static extern unsafe int __CxxDetectRethrow(void* p0);
    internal static extern unsafe void _CxxThrowException(void* p0, _s__ThrowInfo* p1);
    /// <summary>
    /// Counterpart of __CxxRegisterExceptionObject below. Each registered exception object is
    /// expected to be unregistered with the same pointer.
    /// </summary>
    internal static extern unsafe void __CxxUnregisterExceptionObject(void* p0, int p1);
    internal static extern unsafe void delete(void* p0);
    internal static extern unsafe int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);
    internal static extern unsafe void NativeRelease(void* p0);
    internal static extern unsafe fldatacarrier.BoundingBox3D* Curve3D_GetBoundingBox(fldatacarrier.Curve3D* p0);
    internal static extern unsafe int Curve3D_GetVertexCount(fldatacarrier.Curve3D* p0);
    internal static extern unsafe fldatacarrier.Curve3D.Vertex* Curve3D_GetVertex(fldatacarrier.Curve3D* p0, int p1);
    /// <summary>
    /// Six float accessors on the same bounding box, read separately instead of as one struct.
    /// </summary>
    internal static extern unsafe float BoundingBox3D_GetExtent1(fldatacarrier.BoundingBox3D* p0);
    internal static extern unsafe float BoundingBox3D_GetExtent2(fldatacarrier.BoundingBox3D* p0);
    internal static extern unsafe float BoundingBox3D_GetExtent3(fldatacarrier.BoundingBox3D* p0);
    internal static extern unsafe float BoundingBox3D_GetExtent4(fldatacarrier.BoundingBox3D* p0);
    internal static extern unsafe float BoundingBox3D_GetExtent5(fldatacarrier.BoundingBox3D* p0);
    internal static extern unsafe float BoundingBox3D_GetExtent6(fldatacarrier.BoundingBox3D* p0);
    internal static extern unsafe fldatacarrier.Point3D.Vertex* Point3D_GetVertex(fldatacarrier.Point3D* p0);
    internal static extern unsafe int RenderMeshBoundary3D_GetVertexCount(fldatacarrier.RenderMeshBoundary3D* p0);
    internal static extern unsafe fldatacarrier.RenderMeshBoundary3D.Vertex* RenderMeshBoundary3D_GetVertex(fldatacarrier.RenderMeshBoundary3D* p0, int p1);
    internal static extern unsafe int RenderMeshBoundary3D_GetFirstIndexCount(fldatacarrier.RenderMeshBoundary3D* p0);
    internal static extern unsafe int* RenderMeshBoundary3D_GetFirstIndices(fldatacarrier.RenderMeshBoundary3D* p0);
    internal static extern unsafe int RenderMeshBoundary3D_GetSecondIndexCount(fldatacarrier.RenderMeshBoundary3D* p0);
    internal static extern unsafe int* RenderMeshBoundary3D_GetSecondIndices(fldatacarrier.RenderMeshBoundary3D* p0);
    internal static extern unsafe fldatacarrier.PostDataInfo* PostDataObject_GetInfo(fldatacarrier.PostDataObject* p0);
    internal static extern unsafe int PostDataObject_GetCount(fldatacarrier.PostDataObject* p0);
    internal static extern unsafe std.v* PostDataObject_GetVectorAt(fldatacarrier.PostDataObject* p0, int p1);
    internal static extern unsafe std.v* PostDataObject_GetVector(fldatacarrier.PostDataObject* p0);
    internal static extern unsafe std.aa* PostDataObject_GetArrayAt(fldatacarrier.PostDataObject* p0, int p1);
    /// <summary>
    /// GetDataOfType, GetMinValue and GetMaxValue take the same index and DataType pair. A caller
    /// can therefore query the data and its range with identical arguments.
    /// </summary>
    internal static extern unsafe std.ac* PostDataObject_GetDataOfType(fldatacarrier.PostDataObject* p0, int p1, fldatacarrier.PostDataInfo.DataType p2);
    internal static extern unsafe double PostDataObject_GetMinValue(fldatacarrier.PostDataObject* p0, int p1, fldatacarrier.PostDataInfo.DataType p2);
    internal static extern unsafe double PostDataObject_GetMaxValue(fldatacarrier.PostDataObject* p0, int p1, fldatacarrier.PostDataInfo.DataType p2);
    /// <summary>
    /// Marshals the return value as a single byte, matching a C++ bool instead of the 4-byte Win32
    /// BOOL that is the default for bool.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static extern unsafe bool PostDataObject_HasData(fldatacarrier.PostDataObject* p0);
    internal static extern unsafe std.w* PostDataObject_GetItemAt(fldatacarrier.PostDataObject* p0, int p1);
    internal static extern unsafe std.ab* PostDataObject_GetStringAt(fldatacarrier.PostDataObject* p0, int p1);
    internal static extern unsafe std.ap* PostDataInfo_GetDescription(fldatacarrier.PostDataInfo* p0, std.ap* p1);
    internal static extern unsafe fldatacarrier.BoundingBox3D* Sheet3D_GetBoundingBox(fldatacarrier.Sheet3D* p0);
    internal static extern unsafe int Sheet3D_GetVertexCount(fldatacarrier.Sheet3D* p0);
    internal static extern unsafe fldatacarrier.Sheet3D.Vertex* Sheet3D_GetVertex(fldatacarrier.Sheet3D* p0, int p1);
    internal static extern unsafe int Sheet3D_GetIndexCount(fldatacarrier.Sheet3D* p0);
    internal static extern unsafe int* Sheet3D_GetIndices(fldatacarrier.Sheet3D* p0);
    internal static extern unsafe int Adjacent_GetCount(fldatacarrier.Adjacent* p0);
    internal static extern unsafe int Adjacent_GetSize(fldatacarrier.Adjacent* p0);
    internal static extern unsafe int* Adjacent_GetData(fldatacarrier.Adjacent* p0);
    internal static extern unsafe int Adjacent_GetFirstAt(fldatacarrier.Adjacent* p0, int p1);
    internal static extern unsafe int Adjacent_GetSecondAt(fldatacarrier.Adjacent* p0, int p1);
    internal static extern unsafe int RenderMeshCollection_GetCount(fldatacarrier.RenderMeshCollection* p0);
    internal static extern unsafe fldatacarrier.RenderMesh* RenderMeshCollection_GetMesh(fldatacarrier.RenderMeshCollection* p0, int p1);
    internal static extern unsafe fldatacarrier.BoundingBox3D* RenderDrawGeom3D_GetBoundingBox(fldatacarrier.RenderDrawGeom3D* p0, int p1);
    internal static extern unsafe int RenderDrawGeom3D_GetCount1(fldatacarrier.RenderDrawGeom3D* p0);
    internal static extern unsafe int RenderDrawGeom3D_GetCount2(fldatacarrier.RenderDrawGeom3D* p0);
    internal static extern unsafe int RenderDrawGeom3D_GetCount3(fldatacarrier.RenderDrawGeom3D* p0);
    internal static extern unsafe int RenderDrawGeom3D_GetCount4(fldatacarrier.RenderDrawGeom3D* p0);
    internal static extern unsafe fldatacarrier.Sheet3D* RenderDrawGeom3D_GetSheet(fldatacarrier.RenderDrawGeom3D* p0, int p1);
    internal static extern unsafe fldatacarrier.Curve3D* RenderDrawGeom3D_GetCurve(fldatacarrier.RenderDrawGeom3D* p0, int p1);
    internal static extern unsafe fldatacarrier.Point3D* RenderDrawGeom3D_GetPoint(fldatacarrier.RenderDrawGeom3D* p0, int p1);
    internal static extern unsafe fldatacarrier.RenderMesh.Type RenderMesh_GetType(fldatacarrier.RenderMesh* p0);
    internal static extern unsafe int RenderMeshEdge3D_GetVertexCount(fldatacarrier.RenderMeshEdge3D* p0);
    internal static extern unsafe fldatacarrier.RenderMeshEdge3D.Vertex* RenderMeshEdge3D_GetVertex(fldatacarrier.RenderMeshEdge3D* p0, int p1);
    /// <summary>
    /// Registration half of the pair whose other half is __CxxUnregisterExceptionObject.
    /// </summary>
    internal static extern unsafe int __CxxRegisterExceptionObject(void* p0, void* p1);
    /// <summary>
    /// Standard C memmove: copies p2 bytes from p1 to p0, is correct even when the ranges overlap,
    /// and returns p0.
    /// </summary>
    internal static extern unsafe void* memmove(void* p0, void* p1, ulong p2);
    /// <summary>
    /// Both throw helpers take a narrow C string message as sbyte*.
    /// </summary>
    internal static extern unsafe void ThrowLengthError(sbyte* p0);
    internal static extern unsafe void ThrowOutOfRange(sbyte* p0);
    /// <summary>
    /// Two overloads build a std.exception in place at p0. One copies from another exception, and
    /// the other takes a pointer to a message pointer.
    /// </summary>
    internal static extern unsafe std.exception* ExceptionConstruct(std.exception* p0, std.exception* p1);
    internal static extern unsafe std.exception* ExceptionConstruct(std.exception* p0, sbyte** p1);
    internal static extern unsafe void ExceptionDestruct(std.exception* p0);
    internal static extern unsafe fldatacarrier.Adjacent* RenderDrawGeom3D_GetAdjacent1(fldatacarrier.RenderDrawGeom3D* p0);
    internal static extern unsafe fldatacarrier.Adjacent* RenderDrawGeom3D_GetAdjacent2(fldatacarrier.RenderDrawGeom3D* p0);
    internal static extern unsafe fldatacarrier.Adjacent* RenderDrawGeom3D_GetAdjacent3(fldatacarrier.RenderDrawGeom3D* p0);
    internal static extern unsafe fldatacarrier.Adjacent* RenderDrawGeom3D_GetAdjacent4(fldatacarrier.RenderDrawGeom3D* p0);
    internal static extern unsafe fldatacarrier.Adjacent* RenderDrawGeom3D_GetAdjacent5(fldatacarrier.RenderDrawGeom3D* p0);
    internal static extern unsafe fldatacarrier.Adjacent* RenderDrawGeom3D_GetAdjacent6(fldatacarrier.RenderDrawGeom3D* p0);
    internal static extern unsafe fldatacarrier.Adjacent* RenderDrawGeom3D_GetAdjacent7(fldatacarrier.RenderDrawGeom3D* p0);
    internal static extern unsafe fldatacarrier.Adjacent* RenderDrawGeom3D_GetAdjacent8(fldatacarrier.RenderDrawGeom3D* p0);
    internal static extern unsafe fldatacarrier.Adjacent* RenderDrawGeom3D_GetAdjacent9(fldatacarrier.RenderDrawGeom3D* p0);
    internal static extern unsafe fldatacarrier.Adjacent* RenderDrawGeom3D_GetAdjacent10(fldatacarrier.RenderDrawGeom3D* p0);
    internal static extern unsafe fldatacarrier.Adjacent* RenderDrawGeom3D_GetAdjacent11(fldatacarrier.RenderDrawGeom3D* p0);
    internal static extern unsafe fldatacarrier.Adjacent* RenderDrawGeom3D_GetAdjacent12(fldatacarrier.RenderDrawGeom3D* p0);
    internal static extern unsafe fldatacarrier.RenderDrawGeom.Type RenderDrawGeom_GetType(fldatacarrier.RenderDrawGeom* p0);
    internal static extern unsafe std.af* RenderDrawGeom_GetItems(fldatacarrier.RenderDrawGeom* p0);
    /// <summary>
    /// Native runtime-checked pointer cast. The five arguments are passed straight through.
    /// </summary>
    internal static extern unsafe void* __RTDynamicCast(void* p0, int p1, void* p2, void* p3, int p4);
    internal static extern unsafe flgraphics3d.ErrorLog* ErrorLog_GetInstance();
    internal static extern unsafe std.ab* RenderGeom3D_GetText1(fldatacarrier.RenderGeom3D* p0);
    internal static extern unsafe std.ab* RenderGeom3D_GetText2(fldatacarrier.RenderGeom3D* p0);
    internal static extern unsafe std.ab* RenderGeom3D_GetText3(fldatacarrier.RenderGeom3D* p0);
    internal static extern unsafe std.ab* RenderGeom3D_GetText4(fldatacarrier.RenderGeom3D* p0);
    internal static extern unsafe int RenderMeshCollection_GetTotal(fldatacarrier.RenderMeshCollection* p0);
    internal static extern unsafe flboost.dy* FunctionWrapperInit(flboost.dy* p0);
    internal static extern unsafe void RendererEventPort_AddListener(flgraphics3d.RendererEventPort* p0, flboost.dz* p1);
    internal static extern unsafe void RendererEventPort_RemoveListener(flgraphics3d.RendererEventPort* p0, flboost.dz* p1);
    internal static extern unsafe int RenderMesh_GetCount1(fldatacarrier.RenderMesh* p0);
    internal static extern unsafe int RenderMesh_GetCount2(fldatacarrier.RenderMesh* p0);
    internal static extern unsafe int RenderMesh_GetCount3(fldatacarrier.RenderMesh* p0);
    internal static extern unsafe int PostDataObject_GetSize(fldatacarrier.PostDataObject* p0);
    internal static extern unsafe fldatacarrier.PostDataObject.Type PostDataObject_GetType(fldatacarrier.PostDataObject* p0);
    /// <summary>
    /// Native runtime helpers used by the startup and shutdown code. _cexit runs C runtime exit
    /// processing without ending the process, and OnDomainExit calls it.
    /// </summary>
    internal static extern unsafe void* _getFiberPtrId();
    internal static extern void _amsg_exit(int p0);
    internal static extern void __security_init_cookie();
    /// <summary>
    /// Win32 Sleep, which blocks the calling thread for the given number of milliseconds.
    /// </summary>
    internal static extern void Sleep(uint p0);
    internal static extern void _cexit();
    internal static extern unsafe int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);
    internal static extern void terminate();
    /// <summary>
    /// Two-argument delete with an empty body. An object placed into existing storage is not freed
    /// here, so that storage stays owned by whoever supplied it.
    /// </summary>
    internal static unsafe void delete(void* pointer, void* place)
    {
    }

    /// <summary>
    /// Orders EventType values by their leading 32-bit integer, and the comparer argument is never
    /// read. It returns false for equal values, which is what an ordered container needs. For
    /// example, 3 versus 5 gives true, while 5 versus 5 gives false in both directions, so the two
    /// count as the same key.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool EventTypeLess(std.cx* comparer, flgraphics3d.EventType* _Left, flgraphics3d.EventType* _Right)
    {
        // Reads only the first 4 bytes of each value, so any later fields do not affect the
        // ordering.
        return *(int*)_Left < *(int*)_Right;
    }

    /// <summary>
    /// Same ordering rule as EventTypeLess, applied to EventTarget: compares the leading 32-bit
    /// integers and ignores the comparer.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool EventTargetLess(std.cy* comparer, flgraphics3d.EventTarget* _Left, flgraphics3d.EventTarget* _Right)
    {
        return *(int*)_Left < *(int*)_Right;
    }

    /// <summary>
    /// Two iterators are equal when their first 64-bit fields match. EventTypeIteratorNode reads
    /// that same field as the node pointer, so equal iterators point at the same node.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool EventTypeIteratorEquals(std.cv* iterator, std.cv* _Right)
    {
        return *(long*)iterator == *(long*)_Right;
    }

    /// <summary>
    /// Returns the node pointer stored at offset 0 of the iterator, without checking it for null or
    /// for the end position.
    /// </summary>
    internal static unsafe std.dp._Node* EventTypeIteratorNode(std.dg* iterator)
    {
        return *(std.dp._Node**)iterator;
    }

    /// <summary>
    /// Same check as EventTypeIteratorEquals: compares the node pointers at the start of two
    /// EventTarget iterators.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool EventTargetIteratorEquals(std.cw* iterator, std.cw* _Right)
    {
        return *(long*)iterator == *(long*)_Right;
    }

    /// <summary>
    /// Returns the node pointer at offset 0 of an EventTarget iterator.
    /// </summary>
    internal static unsafe std.ds._Node* EventTargetIteratorNode(std.di* iterator)
    {
        return *(std.ds._Node**)iterator;
    }

    /// <summary>
    /// The allocator and the count argument are ignored. Exactly one node is released through
    /// delete, whatever count is passed.
    /// </summary>
    internal static unsafe void EventTypeNodeDeallocate(std.dt* allocator, std.dp._Node* _Ptr, ulong __unnamed001)
    {
        delete((void*)_Ptr);
    }

    /// <summary>
    /// Releases one EventTarget node through delete and ignores the allocator and the count.
    /// </summary>
    internal static unsafe void EventTargetNodeDeallocate(std.du* allocator, std.ds._Node* _Ptr, ulong __unnamed001)
    {
        delete((void*)_Ptr);
    }

    /// <summary>
    /// Returns the node's own address as a Node**, so the left link is the node's first
    /// pointer-sized field. No offset is added.
    /// </summary>
    internal static unsafe std.dp._Node** EventTypeNodeLeft(std.dp._Node* _Pnode)
    {
        return (std.dp._Node**)_Pnode;
    }

    /// <summary>
    /// Same layout rule as EventTypeNodeLeft: the left link sits at offset 0 of an EventTarget
    /// node.
    /// </summary>
    internal static unsafe std.ds._Node** EventTargetNodeLeft(std.ds._Node* _Pnode)
    {
        return (std.ds._Node**)_Pnode;
    }

    /// <summary>
    /// Passes the same memory, viewed as std.dg, to wm. It then returns the original pointer so the
    /// call can be chained like a constructor.
    /// </summary>
    internal static unsafe std.cv* EventTypeIteratorInit(std.cv* iterator)
    {
        wm((std.dg*)iterator);
        return iterator;
    }

    /// <summary>
    /// Passes the iterator, viewed as std.di, to wn and returns it unchanged.
    /// </summary>
    internal static unsafe std.cw* EventTargetIteratorInit(std.cw* iterator)
    {
        wn((std.di*)iterator);
        return iterator;
    }

    /// <summary>
    /// The key sits at offset 0 of the stored value, so the value's address is returned with only
    /// its type changed.
    /// </summary>
    internal static unsafe flgraphics3d.EventType* EventTypeKey(std.dh* _Val)
    {
        return (flgraphics3d.EventType*)_Val;
    }

    /// <summary>
    /// Same offset-0 rule as EventTypeKey, for stored EventTarget values.
    /// </summary>
    internal static unsafe flgraphics3d.EventTarget* EventTargetKey(std.dj* _Val)
    {
        return (flgraphics3d.EventTarget*)_Val;
    }

    /// <summary>
    /// Forwards to xb on the same memory and returns the iterator for chaining.
    /// </summary>
    internal static unsafe std.cv* EventTypeIteratorReset(std.cv* iterator)
    {
        xb((std.dg*)iterator);
        return iterator;
    }

    /// <summary>
    /// Forwards to xc and returns the same iterator.
    /// </summary>
    internal static unsafe std.cw* EventTargetIteratorReset(std.cw* iterator)
    {
        xc((std.di*)iterator);
        return iterator;
    }

    /// <summary>
    /// Forwards the allocator, destination and source unchanged to xk.
    /// </summary>
    internal static unsafe void EventTypeConstruct(std.dm* _Alval, std.dh* _Pdest, std.dk* _Src)
    {
        xk(_Alval, _Pdest, _Src);
    }

    /// <summary>
    /// Forwards the allocator, destination and source unchanged to xl.
    /// </summary>
    internal static unsafe void EventTargetConstruct(std.dq* _Alval, std.dj* _Pdest, std.dl* _Src)
    {
        xl(_Alval, _Pdest, _Src);
    }

    /// <summary>
    /// The listener pointer is ignored. Every event goes to whatever
    /// MgdRendererEventManager.GetInstance returns, so the receiving listener is not passed on.
    /// </summary>
    internal static unsafe void NativeRendererEventListenerOnEvent(mgdeventapi.NativeRendererEventListener* __this, flboost.bq* event_)
    {
        mgdeventapi.MgdRendererEventManager.GetInstance().HandleNativeEvent(event_);
    }

    /// <summary>
    /// Returns null for every requested type, so a deleter lookup through this counter never finds
    /// one.
    /// </summary>
    internal static unsafe void* SharedCountGetDeleter(flboost.detail.ea* counter, type_info* type)
    {
        return null;
    }


    /// <summary>
    /// Reads the first pointer-sized field of the holder as the payload pointer. No null or type
    /// check is made, so the holder must actually carry a double-array plot style.
    /// </summary>
    internal static unsafe flgraphics3d.EventPlotStyleDoubleArray* GetPlotStyleDoubleArray(flboost.em* holder)
    {
        return *(flgraphics3d.EventPlotStyleDoubleArray**)holder;
    }


    /// <summary>
    /// Same offset-0 read as the other plot-style getters, typed as an integer plot style.
    /// </summary>
    internal static unsafe flgraphics3d.EventPlotStyleInteger* GetPlotStyleInteger(flboost.en* holder)
    {
        return *(flgraphics3d.EventPlotStyleInteger**)holder;
    }


    /// <summary>
    /// Same offset-0 read, typed as a string plot style.
    /// </summary>
    internal static unsafe flgraphics3d.EventPlotStyleString* GetPlotStyleString(flboost.eo* holder)
    {
        return *(flgraphics3d.EventPlotStyleString**)holder;
    }


    /// <summary>
    /// Same offset-0 read, typed as a string-array plot style.
    /// </summary>
    internal static unsafe flgraphics3d.EventPlotStyleStringArray* GetPlotStyleStringArray(flboost.ep* holder)
    {
        return *(flgraphics3d.EventPlotStyleStringArray**)holder;
    }


    /// <summary>
    /// Same offset-0 read, typed as a UString plot style.
    /// </summary>
    internal static unsafe flgraphics3d.EventPlotStyleUString* GetPlotStyleUString(flboost.eq* holder)
    {
        return *(flgraphics3d.EventPlotStyleUString**)holder;
    }


    /// <summary>
    /// Same offset-0 read, typed as a UString-array plot style.
    /// </summary>
    internal static unsafe flgraphics3d.EventPlotStyleUStringArray* GetPlotStyleUStringArray(flboost.er* holder)
    {
        return *(flgraphics3d.EventPlotStyleUStringArray**)holder;
    }


    /// <summary>
    /// Same offset-0 read, typed as a void plot style.
    /// </summary>
    internal static unsafe flgraphics3d.EventPlotStyleVoid* GetPlotStyleVoid(flboost.es* holder)
    {
        return *(flgraphics3d.EventPlotStyleVoid**)holder;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool IsSafeForManagedCode()
    {
        // False only when __native_dllmain_reason is 0 or 1 and __native_vcclrit_reason equals
        // uint.MaxValue. For example, reasons 1 and MaxValue give false, while a dllmain reason of
        // 2 gives true whatever the other value is.
        return __native_dllmain_reason == uint.MaxValue || __native_vcclrit_reason != uint.MaxValue || (__native_dllmain_reason != 1u && __native_dllmain_reason != 0u);
    }

    internal static void ThrowNestedModuleLoadException(System.Exception innerException, System.Exception nestedException)
    {
        // Keeps both failures: the exception that started the load failure, and the one raised
        // while cleaning up after it.
        throw new CrtImplementationDetails.ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
    }

    internal static void ThrowModuleLoadException(string errorMessage)
    {
        // Always throws and never returns.
        throw new CrtImplementationDetails.ModuleLoadException(errorMessage);
    }

    internal static void ThrowModuleLoadException(string errorMessage, System.Exception innerException)
    {
        // Same as the overload above, but keeps the original failure as the inner exception.
        throw new CrtImplementationDetails.ModuleLoadException(errorMessage, innerException);
    }

    internal static void RegisterModuleUninitializer(System.EventHandler handler)
    {
        // RegisterUnloadEvents uses this to attach OnDomainUnload to the module uninitializer.
        CrtImplementationDetails.ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
    }

    [System.Security.SecuritySafeCritical]
    internal static unsafe int KeepAliveCallback(void* cookie)
    {
        // The cookie is ignored. A boxed int.MaxValue is passed to GC.KeepAlive, and the method
        // then returns 0, the same int-returning, void*-taking shape as OnDomainExit.
        System.GC.KeepAlive((object)int.MaxValue);
        return 0;
    }

    [System.Security.SecuritySafeCritical]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool ShouldInitialize()
    {
        // && binds tighter than ||, so this reads as (act() && !po) || (acu() && !pr && state is
        // __uninitialized). The startup-state test applies only to the second branch.
        return act() && !po || acu() && !pr && __native_startup_state == __enative_startup_state.__uninitialized;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool IsInitialized()
    {
        // Returns pq.
        return pq;
    }

    internal static void ClearUninitializerRegistered()
    {
        // Puts OnDomainUnload back into its do-nothing state.
        uninitializerRegistered = 0;
    }

    internal static void ClearUninitializerRan()
    {
        // Lets OnDomainUnload's once-only body run again.
        uninitializerRan = 0;
    }

    internal static void ClearInitFlag()
    {
        initFlag = false;
    }

    internal static void ResetProgressState1()
    {
        progressState1 = CrtImplementationDetails.Progress.State.NotStarted;
    }

    internal static void ResetProgressState3()
    {
        progressState3 = CrtImplementationDetails.Progress.State.NotStarted;
    }

    internal static void ResetProgressState4()
    {
        progressState4 = CrtImplementationDetails.Progress.State.NotStarted;
    }

    internal static void ResetProgressState2()
    {
        progressState2 = CrtImplementationDetails.Progress.State.NotStarted;
    }

    [System.Security.SecurityCritical]
    internal static unsafe void InitializeDefaultDomain(CrtImplementationDetails.LanguageSupport* support)
    {
        // The message is stored in support before acx runs. If acx throws, the catch in Initialize
        // reports this message through GetErrorMessage.
        SetErrorMessage((ex*)support, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
        acx();
    }

    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void RegisterUnloadEvents(CrtImplementationDetails.LanguageSupport* support)
    {
        // Message set first, as in InitializeDefaultDomain, so a failure during registration
        // reports this step.
        SetErrorMessage((ex*)support, "The C++ module failed to load during registration for the unload events.\n");
        RegisterModuleUninitializer(new System.EventHandler(OnDomainUnload));
    }

    [System.Security.SecurityCritical]
    internal static void InvokeAppExitCallback()
    {
        // Forwards to _app_exit_callback. Both unload paths call it between the counter decrement
        // and adp.
        _app_exit_callback();
    }

    [System.Security.SecurityCritical]
    internal static unsafe int OnDomainExit(void* cookie)
    {
        // Order matters: the exit callback runs first, then po is cleared. _cexit runs only while
        // pv is set, and the startup state goes back to __uninitialized only after _cexit, so a
        // later ShouldInitialize check can start again.
        _exit_callback();
        po = false;
        if (pv)
        {
            _cexit();
            __native_startup_state = __enative_startup_state.__uninitialized;
            pv = false;
        }

        pr = false;
        return 0;
    }

    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    [System.Security.SecurityCritical]
    [System.Runtime.ConstrainedExecution.PrePrepareMethod]
    internal static void OnDomainUnload(object source, System.EventArgs arguments)
    {
        // The Exchange makes the body run at most once even if unload fires twice or on two
        // threads. Nothing runs unless registration was recorded.
        if (uninitializerRegistered != 0 && System.Threading.Interlocked.Exchange(ref uninitializerRan, 1) == 0)
        {
            // isLast is taken before the exit callback. For example, ps going from 2 to 1 runs
            // only the callback, while ps going from 1 to 0 also runs adp.
            bool isLast = System.Threading.Interlocked.Decrement(ref ps) == 0;
            InvokeAppExitCallback();
            if (isLast)
            {
                adp();
            }
        }
    }

    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void Cleanup(CrtImplementationDetails.LanguageSupport* support, System.Exception innerException)
    {
        try
        {
            // Undoes the increment made in Initialize, using the same isLast rule as
            // OnDomainUnload.
            bool isLast = System.Threading.Interlocked.Decrement(ref ps) == 0;
            InvokeAppExitCallback();
            if (isLast)
            {
                adp();
            }
        }

        catch (System.Exception nested)
        {
            // ThrowNestedModuleLoadException always throws, so a failing cleanup leaves Cleanup by
            // throwing the nested exception, which carries both failures.
            ThrowNestedModuleLoadException(innerException, nested);
        }
    }


    [System.Security.SecurityCritical]
    internal static unsafe CrtImplementationDetails.LanguageSupport* LanguageSupportConstruct(CrtImplementationDetails.LanguageSupport* support)
    {
        // Allocates the GCHandle that SetErrorMessage and GetErrorMessage use. This must run
        // before either of them, and LanguageSupportDestruct frees it.
        GcHandleConstruct((ex*)support);
        return support;
    }

    [System.Security.SecurityCritical]
    internal static unsafe void LanguageSupportDestruct(CrtImplementationDetails.LanguageSupport* support)
    {
        // Frees the message handle. After this, support must not reach SetErrorMessage or
        // GetErrorMessage until it is constructed again.
        GcHandleDestruct((ex*)support);
    }

    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void Initialize(CrtImplementationDetails.LanguageSupport* support)
    {
        // Records whether ps was incremented, so the catch undoes the increment only if it
        // actually happened.
        bool counted = false;
        System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            SetErrorMessage((ex*)support, "The C++ module failed to load.\n");
            // The increment sits in the finally of an empty try inside a constrained region. Such
            // a finally is not cut short by a thread abort, so the increment and counted = true
            // happen together.
            System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
            try
            {

            }

            finally
            {
                System.Threading.Interlocked.Increment(ref ps);
                counted = true;
            }

            // Runs the actual initialization with support, which by now holds a message that any
            // later step can replace.
            adm(support);
        }

        catch (System.Exception failure)
        {
            // Without this check, a failure before the increment would still decrement ps.
            if (counted)
            {
                Cleanup(support, failure);
            }

            // Reports whatever message was stored in support last, with the original failure as
            // the inner exception.
            ThrowModuleLoadException(GetErrorMessage((ex*)support), failure);
        }
    }

    [System.Security.SecuritySafeCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe ex* GcHandleConstruct(ex* holder)
    {
        // Alloc(null) makes a normal handle with no target yet. The handle's raw value goes into
        // the holder's first pointer-sized field, and later calls only swap its Target.
        System.IntPtr handle = (System.IntPtr)System.Runtime.InteropServices.GCHandle.Alloc((object)null);
        *(void**)holder = handle.ToPointer();
        return holder;
    }

    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void GcHandleDestruct(ex* holder)
    {
        // Rebuilds the handle from the stored raw value, frees it, and nulls the field so the
        // freed value is not kept.
        System.IntPtr pointer = new System.IntPtr(*(void**)holder);
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)pointer;
        handle.Free();
        *(void**)holder = null;
    }

    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe ex* SetErrorMessage(ex* holder, string t)
    {
        // Replaces the handle's target in place without allocating a new handle, so the holder's
        // stored value stays the same.
        System.IntPtr pointer = new System.IntPtr(*(void**)holder);
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)pointer;
        handle.Target = (object)t;
        return holder;
    }

    [System.Security.SecuritySafeCritical]
    internal static unsafe string GetErrorMessage(ex* holder)
    {
        System.IntPtr pointer = new System.IntPtr(*(void**)holder);
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)pointer;
        // Returns null if no message was set since GcHandleConstruct, because a null Target casts
        // to a null string.
        return (string)handle.Target;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe System.ValueType GetLockHandleValue()
    {
        // Returns null when no handle is stored. Otherwise it returns the rebuilt GCHandle boxed
        // as a ValueType, which lets null signal that there is no handle.
        if (lockHandle != null)
        {
            System.IntPtr pointer = new System.IntPtr(lockHandle);
            return (System.ValueType)System.Runtime.InteropServices.GCHandle.FromIntPtr(pointer);
        }

        return null;
    }

    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void SetLockObject(object value)
    {
        // Drops the stored handle value before passing the new object to aec.
        lockHandle = null;
        aec(value);
    }

    [System.Security.SecuritySafeCritical]
    [System.Diagnostics.DebuggerStepThrough]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool HasLockObject()
    {
        // True when GetLockObject returns a non-null object.
        return (object)GetLockObject() != null;
    }

    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static void AcquireLockReference()
    {
        // The first reference creates a fresh lock object and restarts the count at 0, then every
        // call adds one. For example, with no lock the count goes 0 to 1, and a second call makes
        // it 2.
        if (!HasLockObject())
        {
            SetLockObject(new object());
            lockRefCount = 0;
        }

        lockRefCount = lockRefCount + 1;
    }

    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static void ReleaseLockReference()
    {
        // Calls must balance AcquireLockReference. When the count reaches exactly 0, aee runs.
        lockRefCount = lockRefCount + -1;
        if (lockRefCount == 0)
        {
            aee();
        }
    }

    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static void EnterLock()
    {
        // Monitor.Enter throws on a null object, so a lock object must already exist. Each Enter
        // must be matched by ExitLock on the same thread.
        System.Threading.Monitor.Enter(GetLockObject());
    }

    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static void ExitLock()
    {
        // Monitor.Exit requires the calling thread to own the monitor, that is, to have entered it
        // with EnterLock.
        System.Threading.Monitor.Exit(GetLockObject());
    }

    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool TryEnterLock()
    {
        // Returns false only when no lock object exists. Otherwise it waits in Monitor.Enter like
        // EnterLock, so it is not a non-blocking attempt.
        bool entered = false;
        if (HasLockObject())
        {
            EnterLock();
            entered = true;
        }

        return entered;
    }

    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool TryExitLock()
    {
        // Exits only when a lock object exists, and reports whether it did.
        bool exited = false;
        if (HasLockObject())
        {
            ExitLock();
            exited = true;
        }

        return exited;
    }

    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool InitializeLock()
    {
        // Takes a reference, then reports whether a lock object now exists.
        AcquireLockReference();
        return HasLockObject();
    }

    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static void ReleaseLock()
    {
        // Drops one reference taken by InitializeLock.
        ReleaseLockReference();
    }

    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe int _initatexit_m()
    {
        bool expected = true;
        int result = 0;
        // The table is set up only if the lock exists, and 1 is returned only in that case,
        // otherwise 0.
        if (InitializeLock() == expected)
        {
            // 256 bytes of unmanaged memory that nothing here frees. __exit_list_size records its
            // capacity as 32 entries of 8 bytes.
            System.IntPtr buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(256);
            __onexitbegin_m = (delegate*<void>*)EncodePointer(buffer.ToPointer());
            // The end pointer equals the begin pointer, so the list starts empty.
            __onexitend_m = __onexitbegin_m;
            __exit_list_size = 32ul;
            result = 1;
        }

        return result;
    }

    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe int _initatexit_app_domain()
    {
        bool expected = true;
        // Unlike _initatexit_m, this returns 1 even when InitializeLock fails. In that case the
        // table fields keep their previous values.
        if (InitializeLock() == expected)
        {
            // Same 256-byte, 32-entry layout as _initatexit_m, stored in the app-domain fields.
            System.IntPtr buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(256);
            __onexitbegin_app_domain = (delegate*<void>*)EncodePointer(buffer.ToPointer());
            __onexitend_app_domain = __onexitbegin_app_domain;
            __exit_list_size_app_domain = 32ul;
        }

        return 1;
    }

    [System.Diagnostics.DebuggerStepThrough]
    internal static System.ModuleHandle GetThisModuleHandle()
    {
        // The module that defines ThisModule, which GetMethodPointer resolves tokens against.
        return typeof(CrtImplementationDetails.ThisModule).Module.ModuleHandle;
    }

    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe delegate*<void*> GetMethodPointer(delegate*<void*> methodToken)
    {
        // The argument holds a metadata token, not a code address. Only its low 32 bits are kept
        // and resolved as a method in this module.
        System.ModuleHandle module = GetThisModuleHandle();
        System.RuntimeMethodHandle method = module.ResolveMethodHandle((int)(nint)methodToken);
        // GetFunctionPointer gives the resolved method's callable entry address. It is returned
        // under the same function-pointer type as the input.
        System.IntPtr pointer = method.GetFunctionPointer();
        return (delegate*<void*>)pointer.ToPointer();
    }
}
