/*
 * Declares native entry points for a text renderer (the fltxt functions), for C++ exception and
 * memory helpers and for runtime start-up and exit routines, and holds the managed start-up and
 * shutdown logic for the module. A LanguageSupport record keeps one GCHandle in its first 8 bytes.
 * GcHandleConstruct creates that handle and each load phase stores its failure text in it with
 * SetErrorMessage, so a catch can report the latest text through GetErrorMessage. Initialize
 * raises a shared instance counter and runs the load steps. On failure, Cleanup lowers the counter
 * again and the error is rethrown as a ModuleLoadException; at unload, OnDomainUnload lowers it
 * once per registration. A reference-counted lock object backs the allocation of the at-exit
 * function lists.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Runtime.ConstrainedExecution;
using System.Threading;

internal unsafe static partial class Module1 {
    /// <summary>
    /// Cleared to 0 by ResetProgressState1; the ResetProgressState methods below do the same for
    /// the other three progress fields.
    /// </summary>
    [FixedAddressValueType] internal static CrtImplementationDetails.Progress.State progressState1;
    [FixedAddressValueType] internal static bool initFlag;
    [FixedAddressValueType] internal static CrtImplementationDetails.Progress.State progressState2;
    [FixedAddressValueType] internal static CrtImplementationDetails.Progress.State progressState3;
    /// <summary>
    /// Once-only guard for OnDomainUnload: the first call swaps in 1 and sees the old 0, so any
    /// later call skips the shutdown work.
    /// </summary>
    [FixedAddressValueType] internal static int uninitializerRan;
    /// <summary>
    /// OnDomainUnload does nothing while this is 0; ClearUninitializerRegistered sets it back to 0.
    /// </summary>
    [FixedAddressValueType] internal static int uninitializerRegistered;
    [FixedAddressValueType] internal static CrtImplementationDetails.Progress.State progressState4;
    /// <summary>
    /// Capacity of the app-domain exit list, counted in entries rather than bytes;
    /// _initatexit_app_domain sets it to 32.
    /// </summary>
    [FixedAddressValueType] internal static ulong __exit_list_size_app_domain;
    /// <summary>
    /// Start of the app-domain exit list, stored encoded by EncodePointer rather than as a raw
    /// address.
    /// </summary>
    [FixedAddressValueType] internal static delegate*<void>* __onexitbegin_app_domain;
    /// <summary>
    /// End of the used part of the list; _initatexit_app_domain sets it equal to the start, which
    /// marks the list as empty.
    /// </summary>
    [FixedAddressValueType] internal static delegate*<void>* __onexitend_app_domain;
    /// <summary>
    /// Number of holders of the lock object; the holder whose release brings it to 0 triggers fq.
    /// </summary>
    [FixedAddressValueType] internal static int lockRefCount;
    /// <summary>
    /// Raw value of a GCHandle, or null when no handle is stored; GetLockHandleValue turns it back
    /// into a GCHandle.
    /// </summary>
    [FixedAddressValueType] internal static void* lockHandle;
	[DllImport("KERNEL32.dll", EntryPoint = "DecodePointer")]
    [SecurityCritical]
    [SuppressUnmanagedCodeSecurity]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    public static extern void* DecodePointer(void* Ptr);

    [DllImport("MSVCR100.dll", EntryPoint = "_encoded_null", CallingConvention = CallingConvention.Cdecl)]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SuppressUnmanagedCodeSecurity]
    [SecurityCritical]
    public static extern void* _encoded_null();

    /// <summary>
    /// The two _initatexit methods store the start of each exit list only in the encoded form this
    /// function returns.
    /// </summary>
    [DllImport("KERNEL32.dll", EntryPoint = "EncodePointer")]
    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void* EncodePointer(void* Ptr);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void* @new (ulong p0);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int __CxxQueryExceptionSize ();
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int __CxxDetectRethrow (void* p0);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern std.f* fltxtGetParseError (fltextrenderer.TextRendererImpl* p0);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int fltxtGetFontResolution (fltextrenderer.TextRendererImpl* p0);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void fltxtSetDefaultFont (int p0, std.f* p1, int p2, int p3);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void fz (flbase.UString* p0, ushort* p1, ulong p2);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern ulong ga (ushort* p0);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int fltxtGetWidth (fltextrenderer.TextRendererImpl* p0);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _CxxThrowException (void* p0, _s__ThrowInfo* p1);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void fltxtSetPaddingPixelsX (fltextrenderer.TextRendererImpl* p0, int p1);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int fltxtSetUnicodeText (fltextrenderer.TextRendererImpl* p0, fltextrenderer.Encoding p1, flbase.UString* p2);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void fltxtSetPaddingPixelsY (fltextrenderer.TextRendererImpl* p0, int p1);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int fltxtGetNumberOfFontFamilies ();
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void __CxxUnregisterExceptionObject (void* p0, int p1);
    /// <summary>
    /// dx passes the TextRenderer object itself to this after the renderer stored inside it has
    /// been destroyed.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void delete (void* p0);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern std.f* fltxtGetParseErrorMessage (fltextrenderer.TextRendererImpl* p0);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool fltxtIsAntiAliased (fltextrenderer.TextRendererImpl* p0);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int __CxxExceptionFilter (void* p0, void* p1, int p2, void* p3);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void gb (void* p0);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern fltextrenderer.TextRendererImpl* fltxtCreateTextRenderer (int p0, std.f* p1, int p2, int p3, [MarshalAs(UnmanagedType.U1)] bool p4, [MarshalAs(UnmanagedType.U1)] bool p5);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern std.f* fltxtGetFontFamilyName (int p0);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int fltxtGetParseErrorPosition (fltextrenderer.TextRendererImpl* p0);
    /// <summary>
    /// dx calls this with the pointer read from the first 8 bytes of a TextRenderer.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void fltxtDestroyTextRenderer (fltextrenderer.TextRendererImpl* p0);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int fltxtInitialize (std.f* p0, int p1, int p2, [MarshalAs(UnmanagedType.U1)] bool p3);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void fltxtRender (fltextrenderer.TextRendererImpl* p0, fltextrenderer.ImageFormat p1, [MarshalAs(UnmanagedType.U1)] bool p2, flutil.Color* p3, void* p4, int p5, int p6, [MarshalAs(UnmanagedType.U1)] bool p7);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern std.f* fltxtGetParseString (fltextrenderer.TextRendererImpl* p0);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void fltxtSetShowBoundingBoxes ([MarshalAs(UnmanagedType.U1)] bool p0);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern fltextrenderer.TextRendererImpl* fltxtCreateDefaultTextRenderer ([MarshalAs(UnmanagedType.U1)] bool p0, [MarshalAs(UnmanagedType.U1)] bool p1);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int fltxtGetTotalHeight (fltextrenderer.TextRendererImpl* p0);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int __CxxRegisterExceptionObject (void* p0, void* p1);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern fltextrenderer.TxtErrorLogger* gc ();
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void gd (fltextrenderer.TxtErrorLogger* p0, sbyte* p1);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int fltxtGetFirstBaseline (fltextrenderer.TextRendererImpl* p0);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void* ge (ulong p0);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void* memmove (void* p0, void* p1, ulong p2);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void gf (sbyte* p0);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void gg (sbyte* p0);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern std.exception* gh (std.exception* p0, std.exception* p1);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern std.exception* gh (std.exception* p0, sbyte** p1);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void gi (std.exception* p0);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int fltxtGetParseErrorType (fltextrenderer.TextRendererImpl* p0);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void* _getFiberPtrId ();
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _amsg_exit (int p0);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void __security_init_cookie ();
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void Sleep (uint p0);
    /// <summary>
    /// Called by OnDomainExit, and only while ck is set.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _cexit ();
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int __FrameUnwindFilter (_EXCEPTION_POINTERS* p0);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void terminate ();

    /// <summary>
    /// Reads the first 8 bytes at p as a pointer-sized value and passes that value, not p itself,
    /// to gb.
    /// </summary>
    internal static void dj (flboost.g* p) {
        gb((void*) (*(long*) p));
    }

    /// <summary>
    /// Ignores both arguments and returns null on every call.
    /// </summary>
    internal static void* SharedCountGetDeleter (flboost.detail.j* p, type_info* t) {
        return null;
    }

    /// <summary>
    /// Releases a TextRenderer in two steps: first the object whose pointer sits in its first 8
    /// bytes, then the TextRenderer itself. A null argument does nothing.
    /// </summary>
    internal static void dx (fltextrenderer.TextRenderer* x) {
        if (x != null) {
            // The inner renderer must be destroyed first, because once x is deleted its first 8
            // bytes can no longer be read.
            fltxtDestroyTextRenderer((fltextrenderer.TextRendererImpl*) (*(long*) x));
            delete(x);
        }
    }

    /// <summary>
    /// True when __native_dllmain_reason is uint.MaxValue, when __native_vcclrit_reason is anything
    /// but uint.MaxValue, or when the dllmain reason is neither 0 nor 1. For example, dllmain
    /// reason 1 with vcclrit reason uint.MaxValue gives false, while dllmain reason 2 with that
    /// same vcclrit reason gives true.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsSafeForManagedCode () {
        return __native_dllmain_reason == uint.MaxValue || __native_vcclrit_reason != uint.MaxValue || (__native_dllmain_reason != 1u && __native_dllmain_reason != 0u);
    }

    /// <summary>
    /// Always throws. It reports a second failure raised while cleaning up after a first one,
    /// keeping both exceptions in the thrown exception.
    /// </summary>
    internal static void ThrowNestedModuleLoadException (Exception innerException, Exception nestedException) {
        throw new CrtImplementationDetails.ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
    }

    /// <summary>
    /// Always throws a ModuleLoadException carrying only the message.
    /// </summary>
    internal static void ThrowModuleLoadException (string errorMessage) {
        throw new CrtImplementationDetails.ModuleLoadException(errorMessage);
    }

    /// <summary>
    /// Always throws, keeping innerException as the cause; innerException may be null.
    /// </summary>
    internal static void ThrowModuleLoadException (string errorMessage, Exception innerException) {
        throw new CrtImplementationDetails.ModuleLoadException(errorMessage, innerException);
    }

    /// <summary>
    /// RegisterUnloadEvents uses this to have OnDomainUnload run when the module is uninitialized.
    /// </summary>
    internal static void RegisterModuleUninitializer (EventHandler handler) {
        CrtImplementationDetails.ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
    }

    /// <summary>
    /// Takes a cookie it does not read and always returns 0.
    /// </summary>
    [SecuritySafeCritical]
    internal static int KeepAliveCallback (void* cookie) {
        GC.KeepAlive(int.MaxValue);
        return 0;
    }

    /// <summary>
    /// True in either of two cases: eg() holds while cd is false, or eh() holds while cg is false
    /// and the native start-up state is still __uninitialized. OnDomainExit sets cd and cg back to
    /// false and can reset that state, which can make this true again.
    /// </summary>
    [SecuritySafeCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool ShouldInitialize () {
        return (eg() && !cd) || (eh() && !cg && __native_startup_state == __enative_startup_state.__uninitialized);
    }

    /// <summary>
    /// Returns the cf flag unchanged.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsInitialized () {
        return cf;
    }

    internal static void ClearUninitializerRegistered () {
        uninitializerRegistered = 0;
    }

    internal static void ClearUninitializerRan () {
        uninitializerRan = 0;
    }

    internal static void ClearInitFlag () {
        initFlag = false;
    }

    internal static void ResetProgressState1 () {
        progressState1 = (CrtImplementationDetails.Progress.State) 0;
    }

    internal static void ResetProgressState3 () {
        progressState3 = (CrtImplementationDetails.Progress.State) 0;
    }

    internal static void ResetProgressState4 () {
        progressState4 = (CrtImplementationDetails.Progress.State) 0;
    }

    internal static void ResetProgressState2 () {
        progressState2 = (CrtImplementationDetails.Progress.State) 0;
    }

    /// <summary>
    /// Stores this phase's failure text before calling ek. If ek throws, the catch in Initialize
    /// reports this text, because it reads whichever message was set last.
    /// </summary>
    [SecurityCritical]
    internal static void InitializeDefaultDomain (CrtImplementationDetails.LanguageSupport* p) {
        SetErrorMessage((v*) p, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
        ek();
    }

    /// <summary>
    /// Sets its own failure text first, so an error while registering is reported against this
    /// phase and not the one before it.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void RegisterUnloadEvents (CrtImplementationDetails.LanguageSupport* p) {
        SetErrorMessage((v*) p, "The C++ module failed to load during registration for the unload events.\n");
        RegisterModuleUninitializer(OnDomainUnload);
    }

    [SecurityCritical]
    internal static void InvokeAppExitCallback () {
        _app_exit_callback();
    }

    /// <summary>
    /// Runs _exit_callback and clears cd. Only when ck is set does it call _cexit, put the native
    /// start-up state back to __uninitialized and clear ck. It then clears cg and returns 0.
    /// </summary>
    [SecurityCritical]
    internal static int OnDomainExit (void* cookie) {
        _exit_callback();
        cd = false;

        if (ck) {
            _cexit();

            // The state is reset only after _cexit has run, so ShouldInitialize can see the module
            // as uninitialized again only once that exit work is done.
            __native_startup_state = __enative_startup_state.__uninitialized;
            ck = false;
        }

        cg = false;
        return 0;
    }

    /// <summary>
    /// Runs at most once, and only after the uninitializer has been registered.
    /// </summary>
    [SecurityCritical]
    [PrePrepareMethod]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static void OnDomainUnload (object source, EventArgs arguments) {
        // Interlocked.Exchange returns the old value, so when two calls race, only the one that
        // sees 0 continues.
        if ((uninitializerRegistered != 0) && (Interlocked.Exchange(ref uninitializerRan, 1) == 0)) {
            // The counter is decremented before the app exit callback runs, so this caller knows
            // whether it was the last instance before that callback starts. Example: with a count
            // of 1 the decrement gives 0, the flag is true and fb runs after the callback.
            var wereWeTheLastInstance = Interlocked.Decrement(ref ch) == 0;
            InvokeAppExitCallback();

            if (wereWeTheLastInstance) {
                fb();
            }
        }
    }

    /// <summary>
    /// Undoes the increment made by Initialize after a failed load. If the cleanup throws, that
    /// second exception is rethrown together with the original one, so neither is lost.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static void Cleanup (CrtImplementationDetails.LanguageSupport* p, Exception innerException) {
        try {
            var wereWeTheLastInstance = Interlocked.Decrement(ref ch) == 0;
            InvokeAppExitCallback();
            
            if (wereWeTheLastInstance) {
                fb();
            }
        } catch (Exception e) {
            // Always throws, so the original error and the cleanup error leave Cleanup together.
            ThrowNestedModuleLoadException(innerException, e);
        } catch {
            // Catches thrown objects that are not Exception instances; these are reported with a
            // null nested exception.
            ThrowNestedModuleLoadException(innerException, null);
        }
    }

    /// <summary>
    /// Gives the record its GCHandle slot. This must run before any SetErrorMessage or
    /// GetErrorMessage call on the same pointer.
    /// </summary>
    [SecurityCritical]
    internal static CrtImplementationDetails.LanguageSupport* LanguageSupportConstruct (CrtImplementationDetails.LanguageSupport* p) {
        GcHandleConstruct((v*) p);
        return p;
    }

    /// <summary>
    /// Frees the slot and sets it to 0. After this, the error-message methods can no longer use the
    /// record.
    /// </summary>
    [SecurityCritical]
    internal static void LanguageSupportDestruct (CrtImplementationDetails.LanguageSupport* p) {
        GcHandleDestruct((v*) p);
    }

    /// <summary>
    /// Sets the generic failure text, raises the instance counter and then runs ey. On any failure
    /// it undoes the increment through Cleanup and throws a ModuleLoadException whose message is
    /// the text set last.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static void Initialize (CrtImplementationDetails.LanguageSupport* p) {
        // The name is misleading: this flag only records that the counter was raised, so Cleanup
        // never lowers a counter that Initialize did not raise.
        var wereWeTheLastInstance = false;

        RuntimeHelpers.PrepareConstrainedRegions();
        try {
            SetErrorMessage((v*) p, "The C++ module failed to load.\n");
            RuntimeHelpers.PrepareConstrainedRegions();

            // The increment and the flag are set inside a finally block of a constrained region,
            // so a thread abort cannot separate one from the other.
            try {
            } finally {
                Interlocked.Increment(ref ch);
                wereWeTheLastInstance = true;
            }

            ey(p);
        } catch (Exception e) {
            // If the failure came before the increment, the counter is left alone and the error is
            // rethrown directly.
            if (wereWeTheLastInstance) {
                Cleanup(p, e);
            }

            // The message is read after Cleanup has run, so it reflects any text set during the
            // load steps.
            ThrowModuleLoadException(GetErrorMessage((v*) p), e);
        } catch {
            // Catches thrown objects that are not Exception instances; they are reported with a
            // null inner exception.
            if (wereWeTheLastInstance) {
                Cleanup(p, null);
            }

            ThrowModuleLoadException(GetErrorMessage((v*) p), null);
        }
    }

    /// <summary>
    /// Allocates a GCHandle with a null target and writes its pointer-sized value into the first 8
    /// bytes of p. The record then holds only a handle, and the string it points to stays on the
    /// managed heap.
    /// </summary>
    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static v* GcHandleConstruct (v* p) {
        var cookie = GCHandle.ToIntPtr(GCHandle.Alloc(null));
        *(long*) p = (long) cookie.ToPointer();
        return p;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void GcHandleDestruct (v* p) {
        // Rebuilds the GCHandle from the stored value and frees it. The slot is then set to 0, so
        // a stale value is never read back as a handle.
        var cookie = new IntPtr(*(long*) p);
        ((GCHandle) cookie).Free();
        *(long*) p = 0;
    }

    /// <summary>
    /// Replaces the target of the existing handle instead of allocating a new one, so calling this
    /// again just overwrites the earlier message. Returns p so that calls can be chained.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static v* SetErrorMessage (v* p, string message) {
        var cookie = new IntPtr(*(long*) p);
        var handle = (GCHandle) cookie;
        handle.Target = message;
        return p;
    }

    /// <summary>
    /// Returns the string set last, or null if SetErrorMessage was never called after
    /// GcHandleConstruct.
    /// </summary>
    [SecuritySafeCritical]
    internal static string GetErrorMessage (v* p) {
        var cookie = new IntPtr(*(long*) p);
        return (string) ((GCHandle) cookie).Target;
    }

    /// <summary>
    /// Returns the stored GCHandle boxed as a ValueType, or null when lockHandle is null.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static ValueType GetLockHandleValue () {
        if (lockHandle != null) {
            var cookie = new IntPtr(lockHandle);
            return (ValueType) GCHandle.FromIntPtr(cookie);
        }

        return null;
    }

    /// <summary>
    /// Clears lockHandle before handing the new object to fo.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void SetLockObject (object value) {
        lockHandle = null;
        fo(value);
    }

    /// <summary>
    /// True when GetLockObject returns a non-null value.
    /// </summary>
    [DebuggerStepThrough]
    [SecuritySafeCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool HasLockObject () {
        return GetLockObject() != null;
    }

    /// <summary>
    /// Creates the lock object on first use and starts its count at 0, so the first holder ends up
    /// with a count of 1.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void AcquireLockReference () {
        if (!HasLockObject()) {
            SetLockObject(new object());
            // The count is reset only when a new object is created, so references left from an
            // earlier object are not carried over.
            lockRefCount = 0;
        }

        lockRefCount++;
    }

    /// <summary>
    /// Lowers the holder count and calls fq once it reaches 0. Example: two acquires give 2, the
    /// first release gives 1, and the second gives 0 and triggers fq.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void ReleaseLockReference () {
        lockRefCount--;

        if (lockRefCount == 0) {
            fq();
        }
    }

    /// <summary>
    /// Takes a reference and reports whether a lock object exists afterwards; this result decides
    /// whether the exit lists get allocated.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool InitializeLock () {
        AcquireLockReference();
        return HasLockObject();
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void ReleaseLock () {
        ReleaseLockReference();
    }

    /// <summary>
    /// Allocates the managed exit list when the lock is available and returns 1 in that case,
    /// otherwise 0.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static int _initatexit_m () {
        var result = 0;

        if (InitializeLock() == true) {
            // 256 bytes hold 32 function pointers of 8 bytes each, which matches the size of 32
            // set below.
            var methodList = Marshal.AllocHGlobal(256);

            // Begin and end start equal, which marks the list as empty; both hold the encoded
            // pointer, not the raw address.
            __onexitbegin_m = (delegate*<void>*) EncodePointer(methodList.ToPointer());
            __onexitend_m = __onexitbegin_m;
            __exit_list_size = 32;
            result = 1;
        }

        return result;
    }

    /// <summary>
    /// Same set-up as _initatexit_m, but for the app-domain list and its fields.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static int _initatexit_app_domain () {
        var result = true;

        if (InitializeLock() == result) {
            var methodList = Marshal.AllocHGlobal(256);

            __onexitbegin_app_domain = (delegate*<void>*) EncodePointer(methodList.ToPointer());
            __onexitend_app_domain = __onexitbegin_app_domain;
            __exit_list_size_app_domain = 32;
        }

        // Returns 1 even when the lock cannot be set up; in that case the list fields keep their
        // previous values.
        return 1;
    }

    /// <summary>
    /// Takes the module that defines ThisModule, which is this module, so tokens are resolved
    /// against its metadata.
    /// </summary>
    [DebuggerStepThrough]
    internal static ModuleHandle GetThisModuleHandle () {
        return typeof(CrtImplementationDetails.ThisModule).Module.ModuleHandle;
    }

    /// <summary>
    /// Treats the argument as a metadata token rather than a callable address: its low 32 bits are
    /// resolved to a method in this module and that method's native entry point is returned.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static delegate*<void*> GetMethodPointer (delegate*<void*> methodToken) {
        var moduleHandle = GetThisModuleHandle();
        // The cast to long and then to int keeps only the low 32 bits of the pointer value.
        var runtimeMethodHandle = moduleHandle.ResolveMethodHandle((int) (long) methodToken);
        var functionPointer = runtimeMethodHandle.GetFunctionPointer();
        return (delegate*<void*>) functionPointer.ToPointer();
    }
}
