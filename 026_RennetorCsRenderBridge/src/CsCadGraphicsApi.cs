/*
 * Loads an assembly from a file path at runtime and forwards rendering, lifecycle, viewport and
 * mouse calls to static methods of a type inside it, using reflection. The constructor loads the
 * assembly, resolves the type and looks up every method once, so a missing method fails
 * construction rather than a later call. Each public wrapper packs its arguments into an object
 * array in the target's parameter order and invokes the cached MethodInfo with a null target,
 * which only works for static methods. Every wrapper except initialize swallows all exceptions:
 * renderScene then reports false, getRenderMode reports 0, and the rest do nothing.
 */
namespace Rennetor.CsRenderBridge
{
    using System.Reflection;

    public class CsCadGraphicsApi
    {
        /// <summary>
        /// Kept so the type lookup below can be made against the loaded assembly.
        /// </summary>
        private Assembly apiAssembly;
        /// <summary>
        /// Resolved by full name; GetType returns null when the name is absent, and the first
        /// getMethod call then throws NullReferenceException instead of the custom message.
        /// </summary>
        private System.Type cadgraphicsApiType;

        // Cached methods
        private MethodInfo mInitialize = null;
        /// <summary>
        /// Set by the constructor only; once construction succeeds, none of these fields is null.
        /// </summary>
        private MethodInfo mPrintNotify = null;
        private MethodInfo mRepaintNotify = null;
        private MethodInfo mRenderScene = null;
        private MethodInfo mRenderDecorations = null;
        private MethodInfo mRepaintPostNotify = null;
        private MethodInfo mDestroyNotify = null;
        private MethodInfo mSetRenderArea = null;
        private MethodInfo mSetReservedArea = null;
        private MethodInfo mHandleMouseClick = null;
        private MethodInfo mHandleMouseLos = null;
        private MethodInfo mSetWorldScale = null;
        private MethodInfo mGetRenderMode = null;

        /// <summary>
        /// Assembly.LoadFrom throws if the path cannot be loaded, and getMethod throws for any
        /// missing name, so a successfully constructed instance has every method resolved.
        /// </summary>
        public CsCadGraphicsApi(string libPath_)
        {
            // Load CS library & API
            this.apiAssembly = Assembly.LoadFrom(libPath_);
            this.cadgraphicsApiType = this.apiAssembly.GetType("cscadcontext3d.CadGraphics3dRenderAPI");

            // Cache methods
            this.mInitialize = this.getMethod("initialize");
            this.mPrintNotify = this.getMethod("printNotify");
            this.mRepaintNotify = this.getMethod("repaintNotify");
            this.mRenderScene = this.getMethod("renderScene");
            this.mRenderDecorations = this.getMethod("renderDecorations");
            this.mRepaintPostNotify = this.getMethod("repaintPostNotify");
            this.mDestroyNotify = this.getMethod("destroyNotify");
            this.mSetRenderArea = this.getMethod("setRenderArea");
            this.mSetReservedArea = this.getMethod("setReservedArea");
            this.mHandleMouseClick = this.getMethod("handleMouseClick");
            this.mHandleMouseLos = this.getMethod("handleMouseLos");
            this.mSetWorldScale = this.getMethod("setWorldScale");
            this.mGetRenderMode = this.getMethod("getRenderMode");
        }

        /// <summary>
        /// Type.GetMethod(string) matches public members by exact name and throws
        /// AmbiguousMatchException if the name is overloaded; a null result is turned into an
        /// exception naming the method.
        /// </summary>
        private MethodInfo getMethod(string name)
        {
            MethodInfo mi = this.cadgraphicsApiType.GetMethod(name);
            if (mi == null)
            {
                throw new System.Exception("Method " + name + " not found in CadGraphics3dRenderAPI assembly");
            }
            return mi;
        }

        /// <summary>
        /// Unlike the other wrappers there is no catch here, so a failure inside the target reaches
        /// the caller wrapped in a TargetInvocationException.
        /// </summary>
        public void initialize(string desktopHash_, bool loadSystemFonts_)
        {
            this.mInitialize.Invoke(null, new object[]
            {
                desktopHash_,
                loadSystemFonts_
            });
        }

        /// <summary>
        /// Any exception, including one thrown by the target itself, is discarded, so the caller
        /// cannot tell a failed call from a successful one.
        /// </summary>
        public void printNotify(string desktopTag_)
        {
            try
            {
                this.mPrintNotify.Invoke(null, new object[]
                {
                    desktopTag_
                });
            }
            catch (System.Exception)
            {
                // not supported
            }
        }

        public void repaintNotify(string desktopTag_)
        {
            try
            {
                this.mRepaintNotify.Invoke(null, new object[]
                {
                    desktopTag_
                });
            }
            catch (System.Exception)
            {
                // not supported
            }
        }

        /// <summary>
        /// The boxed result is unboxed to bool; if the target returns another type, the
        /// InvalidCastException is caught too and the method returns false.
        /// </summary>
        public bool renderScene(string desktopTag_)
        {
            try
            {
                return (bool) this.mRenderScene.Invoke(null, new object[]
                {
                    desktopTag_
                });
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        public void renderDecorations(string desktopTag_)
        {
            try
            {
                this.mRenderDecorations.Invoke(null, new object[]
                {
                    desktopTag_
                });
            }
            catch (System.Exception)
            {
                // not supported
            }
        }

        public void repaintPostNotify(string desktopTag_)
        {
            try
            {
                this.mRepaintPostNotify.Invoke(null, new object[]
                {
                    desktopTag_
                });
            }
            catch (System.Exception)
            {
                // not supported
            }
        }

        public void destroyNotify(string desktopTag_)
        {
            try
            {
                this.mDestroyNotify.Invoke(null, new object[]
                {
                    desktopTag_
                });
            }
            catch (System.Exception)
            {
                // not supported
            }
        }

        /// <summary>
        /// Values are passed positionally, so the order canvas size, then left, bottom, width,
        /// height must match the target's parameter list exactly.
        /// </summary>
        public void setRenderArea(string desktopTag_, int canvasWidth_, int canvasHeight_, int left_, int bottom_, int width_, int height_)
        {
            try
            {
                this.mSetRenderArea.Invoke(null, new object[]
                {
                    desktopTag_,
                    canvasWidth_,
                    canvasHeight_,
                    left_,
                    bottom_,
                    width_,
                    height_
                });
            }
            catch (System.Exception)
            {
                // not supported
            }
        }

        /// <summary>
        /// The edge order here is left, right, top, bottom, which differs from the left, bottom
        /// order used by setRenderArea.
        /// </summary>
        public void setReservedArea(string desktopTag_, int left_, int right_, int top_, int bottom_)
        {
            try
            {
                this.mSetReservedArea.Invoke(null, new object[]
                {
                    desktopTag_,
                    left_,
                    right_,
                    top_,
                    bottom_
                });
            }
            catch (System.Exception)
            {
                // not supported
            }
        }

        public void handleMouseClick(string desktopTag_, int screenx_, int screeny_, int button_)
        {
            try
            {
                this.mHandleMouseClick.Invoke(null, new object[]
                {
                    desktopTag_,
                    screenx_,
                    screeny_,
                    button_
                });
            }
            catch (System.Exception)
            {
                // not supported
            }
        }

        /// <summary>
        /// The six doubles form two 3D points, (x1, y1, z1) and (x2, y2, z2), passed in that order.
        /// </summary>
        public void handleMouseLos(string desktopTag_, double x1_, double y1_, double z1_, double x2_, double y2_, double z2_)
        {
            try
            {
                this.mHandleMouseLos.Invoke(null, new object[]
                {
                    desktopTag_,
                    x1_,
                    y1_,
                    z1_,
                    x2_,
                    y2_,
                    z2_
                });
            }
            catch (System.Exception)
            {
                // not supported
            }
		}

        /// <summary>
        /// The float is boxed as System.Single; Invoke throws ArgumentException if the target
        /// parameter type cannot accept it, and that exception is swallowed here.
        /// </summary>
        public void setWorldScale(string desktopTag_, float scale_)
        {
            try
            {
                this.mSetWorldScale.Invoke(null, new object[]
                {
                    desktopTag_,
                    scale_
                });
            }
            catch (System.Exception)
            {
                // not supported
            }
        }

        /// <summary>
        /// Unboxing to int requires the target to return exactly an int; any other return type or
        /// any exception falls through to the default below.
        /// </summary>
        public int getRenderMode(string desktopTag_)
        {
            try
            {
                return (int)this.mGetRenderMode.Invoke(null, new object[]
                {
                    desktopTag_
                });
            }
            catch (System.Exception)
            {
                // not supported
            }
            // Reached only after an exception, so callers cannot tell a failed call from a real
            // mode value of 0.
            return 0;
        }
    }
}
