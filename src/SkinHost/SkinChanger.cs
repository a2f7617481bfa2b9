/*
 * Holds a skin engine and loads one of nine embedded skins into it by number. The SkinChanged
 * event lets listeners hear a skin number, which RaiseSkinChanged passes to whatever handlers are
 * subscribed at that moment. ApplySkin builds a new engine on every call, and ShowSkinDialog opens
 * a modal selection form that is handed this instance. Subscribing and unsubscribing go through
 * lock-free compare-and-swap loops, so threads can change the handler list concurrently.
 */
using Sunisoft.IrisSkin;
using System;
using System.Windows.Forms;
using Microsoft.Win32;
using System.IO;
using telraRen.Cos.Properties;

namespace SkinHost
{
    public class SkinChanger
    {
        #region 变量声明
        /// <summary>
        /// Replaced on every ApplySkin call, so it always refers to the most recently built engine.
        /// </summary>
        internal SkinEngine Engine;
        /// <summary>
        /// Backing delegate for SkinChanged; null when nobody is subscribed.
        /// </summary>
        private SkinSelectedHandler skinChangedHandler;
        #endregion
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void RaiseSkinChanged(int skin)
        {
            // Copying to a local first means a concurrent unsubscribe that sets the field to null
            // between the check and the call cannot cause a NullReferenceException.
            SkinSelectedHandler handler = skinChangedHandler;
            if (handler != null) handler(skin);
        }
        public event SkinSelectedHandler SkinChanged
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            add
            {
                SkinSelectedHandler _old, _combined, _current;
                _current = skinChangedHandler;
                // Combines with a snapshot and publishes only if the field still equals that
                // snapshot, otherwise retries with the value CompareExchange returned; if two
                // threads subscribe at once, the loser retries on the winner's delegate, so
                // neither handler is lost.
                do
                {
                    _old = _current;
                    _combined = (SkinSelectedHandler)System.Delegate.Combine(_old, value);
                } while ((_current = System.Threading.Interlocked.CompareExchange(ref skinChangedHandler, _combined, _old)) != _old);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            remove
            {
                SkinSelectedHandler _old, _removed, _current;
                _current = skinChangedHandler;
                do
                {
                    _old = _current;
                    // Removing a handler that was never added leaves the delegate unchanged;
                    // removing the last one stores null.
                    _removed = (SkinSelectedHandler)System.Delegate.Remove(_old, value);
                } while ((_current = System.Threading.Interlocked.CompareExchange(ref skinChangedHandler, _removed, _old)) != _old);
            }
        }

        /// <summary>
        /// 皮肤选择方式
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ApplySkin(int skin)
        {
            // The previous engine is not disposed here; only the reference is dropped.
            Engine = new SkinEngine(new Form());
            Engine.DisableTag = 777777;
            // Only 1 through 9 load a skin; any other value, such as 0 or 10, leaves the new
            // engine without a SkinStream.
            switch (skin)
            {
                case 1:
                    {
                        Engine.SkinStream = new MemoryStream(Resources.Sample1());
                    }
                    break;
                case 2:
                    {
                        Engine.SkinStream = new MemoryStream(Resources.Sample2());

                    }
                    break;
                case 3:
                    {
                        Engine.SkinStream = new MemoryStream(Resources.Sample3());

                    }
                    break;
                case 4:
                    {
                        Engine.SkinStream = new MemoryStream(Resources.Sample4());

                    }
                    break;
                case 5:
                    {
                        Engine.SkinStream = new MemoryStream(Resources.Sample5());

                    }
                    break;
                case 6:
                    {
                        Engine.SkinStream = new MemoryStream(Resources.Sample6());

                    }
                    break;
                case 7:
                    {
                        Engine.SkinStream = new MemoryStream(Resources.Sample7());

                    }
                    break;
                case 8:
                    {
                        Engine.SkinStream = new MemoryStream(Resources.Sample8());

                    }
                    break;

                case 9:
                    {
                        Engine.SkinStream = new MemoryStream(Resources.Sample9());

                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Subscribers receive the int given to RaiseSkinChanged.
        /// </summary>
        public delegate void SkinSelectedHandler(int skin);
        /// <summary>
        /// 皮肤选择窗口
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ShowSkinDialog()
        {
            App.SkinDemo.MainForm form = new App.SkinDemo.MainForm();
            form.SetSkinHost(this);
            // Blocks until the dialog closes.
            form.ShowDialog();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public SkinChanger()
        {

        }
    }
}
