/*
 * Gives views shared access to services and managers found in SC, and a list of IDisposable
 * objects released together. Each property goes through Resolve, which caches into its own field,
 * so every view instance keeps its own lookups. Dispose and ClearDisposables dispose every added
 * item and then empty the list.
 */
using System;
using System.Collections.Generic;
using Melsatra;
using MTD.Managers;
using MTD.Services;
using UnityEngine;

namespace MTD.Views
{
    /// <summary>
    /// Base of every view. The services and managers are looked up in SC on first use and kept;
    /// one that is not registered stays null until it is.
    /// </summary>
    public abstract class BaseView : MonoBehaviour, IDisposable
    {
        /// <summary>
        /// Filled by AddDisposable and emptied only by ClearDisposables, which Dispose also calls.
        /// </summary>
        protected List<IDisposable> _disposables = new List<IDisposable>();

        IUserService _userService;
        ViewManager _viewManager;
        SoundManager _soundManager;
        EffectManager _effectManager;
        PopoverManager _popoverManager;
        UpdateManager _updateManager;
        FacebookService _facebookService;
        TrackEventService _trackEventService;
        ServerEventService _serverEventService;

        public IUserService UserService { get { return Resolve(ref _userService); } }
        public ViewManager ViewManager { get { return Resolve(ref _viewManager); } }
        public SoundManager SoundManager { get { return Resolve(ref _soundManager); } }
        public EffectManager EffectManager { get { return Resolve(ref _effectManager); } }
        public PopoverManager PopoverManager { get { return Resolve(ref _popoverManager); } }
        public UpdateManager UpdateManager { get { return Resolve(ref _updateManager); } }
        public FacebookService FacebookService { get { return Resolve(ref _facebookService); } }
        public TrackEventService TrackEventService { get { return Resolve(ref _trackEventService); } }
        public ServerEventService ServerEventService { get { return Resolve(ref _serverEventService); } }

        static T Resolve<T>(ref T cached) where T : class
        {
            // A null field means the lookup is tried again on each access.
            if (cached == null)
            {
                // The out argument writes straight into the caller's field, so the result is
                // cached without a separate assignment.
                SC.TryResolve(out cached);
            }
            return cached;
        }

        public void AddDisposable(IDisposable disposable)
        {
            _disposables.Add(disposable);
        }

        public virtual void ClearDisposables()
        {
            // If one Dispose throws, the loop stops, later items stay undisposed and the list is
            // not cleared.
            foreach (var disposable in _disposables)
            {
                disposable.Dispose();
            }
            // Clearing after the loop means a second call disposes nothing again.
            _disposables.Clear();
        }

        public void Dispose()
        {
            ClearDisposables();
        }

        /// <summary>
        /// Flushes the pending saves and makes them durable, as the service's own callers do.
        /// </summary>
        public void InvokeCommitDatabase()
        {
            UserService.CommitUnitOfWork();
            UserService.CommitDatabase();
        }
    }
}
