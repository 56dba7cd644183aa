/*
 * Pools render surfaces so that callers can lock one with given parameters, draw into it, and free
 * it again. LockSurface reuses an unlocked surface whose parameters compare equal, or creates and
 * registers a new one, then marks it locked and stamps the time. Update, once every two seconds of
 * accumulated time, destroys and forgets every surface whose last lock is older than two seconds,
 * whether or not it is still locked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ComponentFramework;
using ComponentFramework.Modules;
using MTV3D65;
using SuperHyperCube.Structure;

namespace SuperHyperCube.Services
{
    /// <summary>
    /// A service to manage MTV3D Surfaces.
    /// </summary>
    internal class SurfaceManager : Service, ISurfaceManager
    {
        #region Private Types

        private class SurfaceState
        {
            public SurfaceParameters Parameters;
            public bool Locked;
            public DateTime LastUsed;
        }

        #endregion

        #region Private Fields

        private readonly TimeSpan SurfaceTimeout = TimeSpan.FromSeconds(2.0);
        private readonly Dictionary<TVRenderSurface, SurfaceState> surfaces = new Dictionary<TVRenderSurface, SurfaceState>();
        private readonly List<TVRenderSurface> toDelete = new List<TVRenderSurface>();

        private TimeSpan accumulatedTime;

        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="SurfaceManager"/> class.
        /// </summary>
        /// <param name="core">The core that has the service.</param>
        public SurfaceManager(ICore core) : base(core) { }

        #endregion

        #region IService Methods

        public TVRenderSurface LockSurface(SurfaceParameters parameters)
        {
            // When nothing matches, FirstOrDefault yields a default pair whose Key is null, which
            // leads to creating a surface.
            var surface = surfaces.FirstOrDefault(x => x.Value.Parameters == parameters && !x.Value.Locked).Key;

            if (surface == null)
            {
                surface = Scene.CreateRenderSurfaceEx(parameters.Width, parameters.Height, parameters.Format, parameters.DepthBuffer, parameters.Fullscreen, parameters.ViewportSizeRatio);
                surfaces.Add(surface, new SurfaceState() { Parameters = parameters });
            }

            surfaces[surface].Locked = true;
            // LastUsed is stamped only here, so a surface's age runs from its last lock, not its
            // last free.
            surfaces[surface].LastUsed = DateTime.Now;
            return surface;
        }

        public void FreeSurface(TVRenderSurface surface)
        {
            // Throws KeyNotFoundException for a surface the manager does not hold, including one
            // already destroyed by Update.
            surfaces[surface].Locked = false;
        }

        #endregion

        #region Service Members

        public override void Update(TimeSpan elapsedTime)
        {
            accumulatedTime += elapsedTime;

            // Because the sweep runs only every two seconds, an idle surface can live up to about
            // four seconds after its last lock.
            if (accumulatedTime >= SurfaceTimeout)
            {
                toDelete.Clear();
                
                // Matches are collected into toDelete and removed afterwards because removing from
                // the dictionary while this query enumerates it would break the enumeration.
                foreach (var surface in surfaces.Where(x => DateTime.Now - x.Value.LastUsed > SurfaceTimeout).Select(x => x.Key))
                {
                    surface.Destroy();
                    toDelete.Add(surface);
                    
                    Console.WriteLine("Surface trashed!");
                }
                
                foreach (var surface in toDelete)
                {
                    surfaces.Remove(surface);
                }
                
                accumulatedTime = TimeSpan.Zero;
            }
        }

        #endregion

    }
}
