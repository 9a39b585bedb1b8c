/*
 * Keeps the list of source view models that feed a gauge. When a min/max change is reported, it
 * recomputes the gauge tick marks from a snapshot of the current sources, then passes the
 * notification on to an optional outer callback. Two lists are equal when they have the same count
 * and every item of this list appears in the other, while the hash code stays tied to the
 * instance. Dispose disposes each contained source but leaves it in the collection.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using System.Collections.Generic;
using Velledex.CCS.Common.Logging.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels
{
    ///<summary>View Model For Source Collection, includes minMaxValues for Gauge TickMarks</summary>
    public class SourceListViewModel : ObservableCollection<ISourceViewModel>, System.IEquatable<SourceListViewModel>, IMinMaxChangeCallback, System.IDisposable
    {
        private ITickMarksViewModel _onGaugeTickMarks;
        /// <summary>
        /// Guards only the tick-mark update; the forwarded callback runs after the lock is
        /// released.
        /// </summary>
        private readonly object _syncRoot = new object();
        private IMinMaxChangeCallback _minMaxChangeCallback;
        public ITickMarksViewModel GaugeTickMarks { get =>_onGaugeTickMarks; set => _onGaugeTickMarks = value; }
        public IMinMaxChangeCallback MinMaxChangeCallback { get => _minMaxChangeCallback; set => _minMaxChangeCallback = value; }

        /// <summary>
        /// Constructor 
        /// </summary>
        public SourceListViewModel() 
        {
 
        }

        /// <summary>
        /// Call Back for MinMax Values Changed
        /// Triggers calculation of new TickMarks according to needed TickValues
        /// Triggers update of Source UserInterface representanion 
        /// </summary>
        /// <param name="parameters">optional parameters object</param>
        public void MinMaxValueUpdateNotify(object parameters = null)
        {
            try
            {
                lock (_syncRoot)
                {
                    if (GaugeTickMarks != null)
                    {
                        // Copies the collection so the tick update works on a fixed list. With no
                        // sources the update is skipped, but the notification is still forwarded
                        // below.
                        List<ISourceViewModel> activeSources = this.ToList();
                        if (activeSources.Any())
                        {
                            GaugeTickMarks.UpdateTickValues(activeSources);
                        }
                    }

                }
                MinMaxChangeCallback?.MinMaxValueUpdateNotify(parameters);
            }
            catch (System.Exception e)
            {
                // Failures from the tick update or from the forwarded callback are logged with
                // their message and swallowed, so callers never see an exception from this method.
                UidRendererServiceLocator.Instance.Logger.Log(new LogEntry("SourceListViewModel:Notify() error updating GaugeTickMarks =" + e.Message));
            }
        }

        ///<inheritdoc/>
        public bool Equals(SourceListViewModel other)
        {
            if (other == null)
                return false;
            if (this.Count != other.Count)
                return false;
            // Two empty lists of equal count are equal without running the set comparison.
            if (!this.ToList().Any())
                return true;
            // Except works as a set difference using the items' default equality, so order is
            // ignored and repeated items count once; for example, [A, B] equals [B, A].
            if (!this.ToList().Except(other.ToList()).ToList().Any())
                return true;
            return false;
        }

        ///<inheritdoc/>
        public override int GetHashCode()
        {
            // Uses the reference-identity hash, so the value depends on the instance and not on
            // the items it holds.
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        ///<inheritdoc/>
        public override bool Equals(object obj)
        {
            if (obj is SourceListViewModel sourceVm)
                return this.Equals(sourceVm);
            return false;
        }

        ///<inheritdoc/>
        public static bool operator ==(SourceListViewModel sourceVm1, SourceListViewModel sourceVm2)
        {
            // Casting to object forces reference comparison, so these checks do not call this
            // operator again. Two nulls compare equal, and one null compares unequal.
            if ((object)sourceVm1 == (object)sourceVm2)
                return true;
            if ((object)sourceVm1 == null)
                return false;
            if ((object)sourceVm2 == null)
                return false;

            return sourceVm1.Equals(sourceVm2);
        }
        ///<inheritdoc/>
        public static bool operator !=(SourceListViewModel sourceVm1, SourceListViewModel sourceVm2)
        {
            // Mirrors operator == with every result inverted, using the same object casts to avoid
            // recursion.
            if ((object)sourceVm1 == (object)sourceVm2)
                return false;
            if ((object)sourceVm1 == null)
                return true;
            if ((object)sourceVm2 == null)
                return true;

            return !sourceVm1.Equals(sourceVm2);

        }

        /// <summary>
        /// dispose and destroy this object
        /// </summary>
        public void Dispose()
        {
            // Iterates a copy, so the loop is unaffected by changes to the collection; the
            // disposed sources remain in the list.
            foreach (var source in this.ToList())
            {
                source.Dispose();
            }
        }
    }
}
