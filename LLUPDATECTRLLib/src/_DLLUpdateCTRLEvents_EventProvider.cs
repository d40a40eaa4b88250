/*
 * Subscribes .NET delegates to a COM object's outgoing event interface through the standard
 * connection-point protocol, so that nine event handlers can be attached and detached like
 * ordinary .NET events. The constructor keeps the COM object as a connection-point container, and
 * the connection point is looked up lazily by Init the first time a handler is added. Each add
 * creates a new sink helper, advises it on the shared connection point, and records it with its
 * cookie in a shared list. Each remove finds the first helper holding an equal delegate, unadvises
 * it by cookie, and tears down the connection point and list when the last helper goes. All add
 * and remove bodies lock on this instance, so they run one at a time against the shared state.
 */
#pragma warning disable 1591

namespace LLUPDATECTRLLib {
    using System;
    
    /// <summary>
    /// _DLLUpdateCTRLEvents_EventProvider.
    /// </summary>
    internal sealed partial class _DLLUpdateCTRLEvents_EventProvider : _DLLUpdateCTRLEvents_Event, System.IDisposable {
        /// <summary>
        /// Set once by the constructor and kept for the object's lifetime; Init asks it again for
        /// the connection point whenever m_ConnectionPoint has been reset to null.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
        
        /// <summary>
        /// Holds every advised sink helper, one per added handler, whatever the event. It is null
        /// before the first add and after the last remove, and Init replaces it with a new empty
        /// list.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        
        /// <summary>
        /// Null until the first add runs Init, and null again after the last helper is removed and
        /// the reference is released. A non-null value is the adds' signal that Init need not run.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;
        
        /// <summary>
        /// Must run under the caller's lock. It runs before an add whenever m_ConnectionPoint is
        /// null, and it discards any previous list because a null connection point means no helper
        /// is still advised.
        /// </summary>
        private void Init() {
            // FindConnectionPoint fills this out parameter, so it starts as null.
            System.Runtime.InteropServices.ComTypes.IConnectionPoint pCPLocal = null;
            // The interface ID of the event interface, built from its 16 bytes with the
            // Guid(byte[]) constructor. It is passed by ref to FindConnectionPoint.
            System.Guid _DLLUpdateCTRLEvents = new System.Guid(new byte[] {
                        72,
                        2,
                        57,
                        154,
                        141,
                        8,
                        60,
                        76,
                        151,
                        251,
                        253,
                        209,
                        211,
                        222,
                        169,
                        175});
            // Asks the container for the connection point of that event interface.
            m_ConnectionPointContainer.FindConnectionPoint(ref _DLLUpdateCTRLEvents, out pCPLocal);
            // Stores the found connection point for the Advise and Unadvise calls of every add and
            // remove pair.
            m_ConnectionPoint = ((System.Runtime.InteropServices.ComTypes.IConnectionPoint)(pCPLocal));
            // A fresh list goes with the fresh connection point, so no cookie from an earlier
            // connection point is kept.
            m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
        
        /// <summary>
        /// Advises an event sink.
        /// </summary>
        public void add_OnBeginFile(_DLLUpdateCTRLEvents_OnBeginFileEventHandler eventSink) {
            // Serializes this add with every other add and remove on this instance, because they
            // all read and replace the shared connection point and list.
            lock (this) {
                // The first add, or the first add after the last remove, triggers the lookup.
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                // Each handler gets its own helper and its own Advise, even when the same delegate
                // is added twice. Two adds of one delegate therefore need two removes.
                _DLLUpdateCTRLEvents_SinkHelper eventSinkHelper = new _DLLUpdateCTRLEvents_SinkHelper();
                // Advise writes the cookie that the connection point assigned to this helper.
                // Unadvise needs it later.
                int cookie = 0;
                // Registers the helper object as a sink. If this call throws, the helper is never
                // added to the list.
                this.m_ConnectionPoint.Advise(eventSinkHelper, out cookie);
                // Kept on the helper so the matching remove can pass it to Unadvise.
                eventSinkHelper.m_dwCookie = cookie;
                // Only this delegate field is set on this helper; the other event fields stay
                // null, which the removes rely on to skip helpers of other events.
                eventSinkHelper.m_OnBeginFileDelegate = eventSink;
                // The helper joins the shared list that the removes of all events search.
                this.m_aEventSinkHelpers.Add(eventSinkHelper);
            }
        }
        
        /// <summary>
        /// Unadvises an event sink.
        /// </summary>
        public void remove_OnBeginFile(_DLLUpdateCTRLEvents_OnBeginFileEventHandler eventSink) {
            // Takes the same lock as the adds, so a remove cannot race a concurrent Init or
            // Advise.
            lock (this) {
                // A null list means nothing is advised, either before any add or after the last
                // remove, so the call does nothing.
                if ((m_aEventSinkHelpers != null)) {
                    // The count is read once before the loop. This is safe because the loop leaves
                    // right after the single RemoveAt.
                    int count = m_aEventSinkHelpers.Count;
                    // Scans from the front, so when one delegate was added twice, the earlier
                    // helper is removed first. If no helper matches, the loop ends with no change.
                    for (int index = 0; (index < count); index = (index + 1)) {
                        _DLLUpdateCTRLEvents_SinkHelper eventSinkHelper = ((_DLLUpdateCTRLEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                        // Helpers of other events have a null field here and are skipped. Delegate
                        // Equals compares target and method, so a different delegate instance
                        // wrapping the same method on the same object also matches.
                        if (((eventSinkHelper.m_OnBeginFileDelegate != null) 
                                    && eventSinkHelper.m_OnBeginFileDelegate.Equals(eventSink))) {
                            // The helper leaves the list before Unadvise, so if Unadvise throws,
                            // the list no longer holds it.
                            m_aEventSinkHelpers.RemoveAt(index);
                            // Stops the connection point from calling this helper, using the
                            // cookie stored by the add.
                            m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                            // Example: with two helpers advised, count is 2, one helper remains
                            // after the removal, and the connection point is kept for it. With one
                            // helper, count is 1 and the teardown below runs.
                            if ((count > 1)) {
                                break;
                            }
                            // Drops this wrapper's reference to the COM connection point once no
                            // helper is left on it.
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                            // Resetting to null makes the next add of any event run Init again.
                            m_ConnectionPoint = null;
                            // Resetting the list to null makes later removes return at the null
                            // check instead of calling Unadvise on the released connection point.
                            m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Advises an event sink.
        /// </summary>
        public void add_OnAllCompleted(_DLLUpdateCTRLEvents_OnAllCompletedEventHandler eventSink) {
            // Same lock and lazy Init as add_OnBeginFile, but the new helper carries an
            // OnAllCompleted delegate.
            lock (this) {
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                _DLLUpdateCTRLEvents_SinkHelper eventSinkHelper = new _DLLUpdateCTRLEvents_SinkHelper();
                int cookie = 0;
                this.m_ConnectionPoint.Advise(eventSinkHelper, out cookie);
                eventSinkHelper.m_dwCookie = cookie;
                // Only the OnAllCompleted field is set, so the OnAllCompleted remove finds this
                // helper and the other removes skip it.
                eventSinkHelper.m_OnAllCompletedDelegate = eventSink;
                this.m_aEventSinkHelpers.Add(eventSinkHelper);
            }
        }
        
        /// <summary>
        /// Unadvises an event sink.
        /// </summary>
        public void remove_OnAllCompleted(_DLLUpdateCTRLEvents_OnAllCompletedEventHandler eventSink) {
            // Same search and teardown as remove_OnBeginFile, but it matches on the OnAllCompleted
            // field of each helper.
            lock (this) {
                if ((m_aEventSinkHelpers != null)) {
                    int count = m_aEventSinkHelpers.Count;
                    for (int index = 0; (index < count); index = (index + 1)) {
                        _DLLUpdateCTRLEvents_SinkHelper eventSinkHelper = ((_DLLUpdateCTRLEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                        if (((eventSinkHelper.m_OnAllCompletedDelegate != null) 
                                    && eventSinkHelper.m_OnAllCompletedDelegate.Equals(eventSink))) {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                            // Example: with OnAllCompleted and OnProgress handlers both added,
                            // count is 2, so removing OnAllCompleted keeps the connection point
                            // for the OnProgress helper.
                            if ((count > 1)) {
                                break;
                            }
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Advises an event sink.
        /// </summary>
        public void add_OnEndFile(_DLLUpdateCTRLEvents_OnEndFileEventHandler eventSink) {
            // Same add sequence as add_OnBeginFile, for the OnEndFile delegate.
            lock (this) {
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                _DLLUpdateCTRLEvents_SinkHelper eventSinkHelper = new _DLLUpdateCTRLEvents_SinkHelper();
                int cookie = 0;
                this.m_ConnectionPoint.Advise(eventSinkHelper, out cookie);
                eventSinkHelper.m_dwCookie = cookie;
                // Only the OnEndFile field is set, which lets remove_OnEndFile pick this helper
                // out of the shared list.
                eventSinkHelper.m_OnEndFileDelegate = eventSink;
                this.m_aEventSinkHelpers.Add(eventSinkHelper);
            }
        }
        
        /// <summary>
        /// Unadvises an event sink.
        /// </summary>
        public void remove_OnEndFile(_DLLUpdateCTRLEvents_OnEndFileEventHandler eventSink) {
            // Matches on the OnEndFile field; the other steps are those of remove_OnBeginFile.
            lock (this) {
                if ((m_aEventSinkHelpers != null)) {
                    int count = m_aEventSinkHelpers.Count;
                    for (int index = 0; (index < count); index = (index + 1)) {
                        _DLLUpdateCTRLEvents_SinkHelper eventSinkHelper = ((_DLLUpdateCTRLEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                        if (((eventSinkHelper.m_OnEndFileDelegate != null) 
                                    && eventSinkHelper.m_OnEndFileDelegate.Equals(eventSink))) {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                            // The count covers helpers of all events, so the teardown waits until
                            // no handler of any event remains.
                            if ((count > 1)) {
                                break;
                            }
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Advises an event sink.
        /// </summary>
        public void add_OnProgress(_DLLUpdateCTRLEvents_OnProgressEventHandler eventSink) {
            // Same add sequence as add_OnBeginFile, for the OnProgress delegate.
            lock (this) {
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                _DLLUpdateCTRLEvents_SinkHelper eventSinkHelper = new _DLLUpdateCTRLEvents_SinkHelper();
                int cookie = 0;
                this.m_ConnectionPoint.Advise(eventSinkHelper, out cookie);
                eventSinkHelper.m_dwCookie = cookie;
                // Only the OnProgress field is set on this helper.
                eventSinkHelper.m_OnProgressDelegate = eventSink;
                this.m_aEventSinkHelpers.Add(eventSinkHelper);
            }
        }
        
        /// <summary>
        /// Unadvises an event sink.
        /// </summary>
        public void remove_OnProgress(_DLLUpdateCTRLEvents_OnProgressEventHandler eventSink) {
            // Matches on the OnProgress field; if that delegate was added twice, each call removes
            // one helper, starting with the earlier one.
            lock (this) {
                if ((m_aEventSinkHelpers != null)) {
                    int count = m_aEventSinkHelpers.Count;
                    for (int index = 0; (index < count); index = (index + 1)) {
                        _DLLUpdateCTRLEvents_SinkHelper eventSinkHelper = ((_DLLUpdateCTRLEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                        if (((eventSinkHelper.m_OnProgressDelegate != null) 
                                    && eventSinkHelper.m_OnProgressDelegate.Equals(eventSink))) {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                            // Example: OnProgress added twice gives count 2. The first remove
                            // keeps the connection point, and the second finds count 1 and
                            // releases it.
                            if ((count > 1)) {
                                break;
                            }
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Advises an event sink.
        /// </summary>
        public void add_OnURLVerified(_DLLUpdateCTRLEvents_OnURLVerifiedEventHandler eventSink) {
            // Same add sequence as add_OnBeginFile, for the OnURLVerified delegate.
            lock (this) {
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                _DLLUpdateCTRLEvents_SinkHelper eventSinkHelper = new _DLLUpdateCTRLEvents_SinkHelper();
                int cookie = 0;
                this.m_ConnectionPoint.Advise(eventSinkHelper, out cookie);
                eventSinkHelper.m_dwCookie = cookie;
                // Only the OnURLVerified field is set on this helper.
                eventSinkHelper.m_OnURLVerifiedDelegate = eventSink;
                this.m_aEventSinkHelpers.Add(eventSinkHelper);
            }
        }
        
        /// <summary>
        /// Unadvises an event sink.
        /// </summary>
        public void remove_OnURLVerified(_DLLUpdateCTRLEvents_OnURLVerifiedEventHandler eventSink) {
            // Matches on the OnURLVerified field; the other steps are those of remove_OnBeginFile.
            lock (this) {
                if ((m_aEventSinkHelpers != null)) {
                    int count = m_aEventSinkHelpers.Count;
                    for (int index = 0; (index < count); index = (index + 1)) {
                        _DLLUpdateCTRLEvents_SinkHelper eventSinkHelper = ((_DLLUpdateCTRLEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                        if (((eventSinkHelper.m_OnURLVerifiedDelegate != null) 
                                    && eventSinkHelper.m_OnURLVerifiedDelegate.Equals(eventSink))) {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                            // With other helpers still advised, the connection point and list stay
                            // as they are.
                            if ((count > 1)) {
                                break;
                            }
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Advises an event sink.
        /// </summary>
        public void add_URLVerifyCompleted(_DLLUpdateCTRLEvents_URLVerifyCompletedEventHandler eventSink) {
            // Same add sequence as add_OnBeginFile, for the URLVerifyCompleted delegate.
            lock (this) {
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                _DLLUpdateCTRLEvents_SinkHelper eventSinkHelper = new _DLLUpdateCTRLEvents_SinkHelper();
                int cookie = 0;
                this.m_ConnectionPoint.Advise(eventSinkHelper, out cookie);
                eventSinkHelper.m_dwCookie = cookie;
                // Only the URLVerifyCompleted field is set on this helper.
                eventSinkHelper.m_URLVerifyCompletedDelegate = eventSink;
                this.m_aEventSinkHelpers.Add(eventSinkHelper);
            }
        }
        
        /// <summary>
        /// Unadvises an event sink.
        /// </summary>
        public void remove_URLVerifyCompleted(_DLLUpdateCTRLEvents_URLVerifyCompletedEventHandler eventSink) {
            // Matches on the URLVerifyCompleted field; the other steps are those of
            // remove_OnBeginFile.
            lock (this) {
                if ((m_aEventSinkHelpers != null)) {
                    int count = m_aEventSinkHelpers.Count;
                    for (int index = 0; (index < count); index = (index + 1)) {
                        _DLLUpdateCTRLEvents_SinkHelper eventSinkHelper = ((_DLLUpdateCTRLEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                        if (((eventSinkHelper.m_URLVerifyCompletedDelegate != null) 
                                    && eventSinkHelper.m_URLVerifyCompletedDelegate.Equals(eventSink))) {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                            // With other helpers still advised, the connection point and list stay
                            // as they are.
                            if ((count > 1)) {
                                break;
                            }
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Advises an event sink.
        /// </summary>
        public void add_OnBeforeOpen(_DLLUpdateCTRLEvents_OnBeforeOpenEventHandler eventSink) {
            // Same add sequence as add_OnBeginFile, for the OnBeforeOpen delegate.
            lock (this) {
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                _DLLUpdateCTRLEvents_SinkHelper eventSinkHelper = new _DLLUpdateCTRLEvents_SinkHelper();
                int cookie = 0;
                this.m_ConnectionPoint.Advise(eventSinkHelper, out cookie);
                eventSinkHelper.m_dwCookie = cookie;
                // Only the OnBeforeOpen field is set on this helper.
                eventSinkHelper.m_OnBeforeOpenDelegate = eventSink;
                this.m_aEventSinkHelpers.Add(eventSinkHelper);
            }
        }
        
        /// <summary>
        /// Unadvises an event sink.
        /// </summary>
        public void remove_OnBeforeOpen(_DLLUpdateCTRLEvents_OnBeforeOpenEventHandler eventSink) {
            // Matches on the OnBeforeOpen field; the other steps are those of remove_OnBeginFile.
            lock (this) {
                if ((m_aEventSinkHelpers != null)) {
                    int count = m_aEventSinkHelpers.Count;
                    for (int index = 0; (index < count); index = (index + 1)) {
                        _DLLUpdateCTRLEvents_SinkHelper eventSinkHelper = ((_DLLUpdateCTRLEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                        if (((eventSinkHelper.m_OnBeforeOpenDelegate != null) 
                                    && eventSinkHelper.m_OnBeforeOpenDelegate.Equals(eventSink))) {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                            // With other helpers still advised, the connection point and list stay
                            // as they are.
                            if ((count > 1)) {
                                break;
                            }
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Advises an event sink.
        /// </summary>
        public void add_OnDomainPage(_DLLUpdateCTRLEvents_OnDomainPageEventHandler eventSink) {
            // Same add sequence as add_OnBeginFile, for the OnDomainPage delegate.
            lock (this) {
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                _DLLUpdateCTRLEvents_SinkHelper eventSinkHelper = new _DLLUpdateCTRLEvents_SinkHelper();
                int cookie = 0;
                this.m_ConnectionPoint.Advise(eventSinkHelper, out cookie);
                eventSinkHelper.m_dwCookie = cookie;
                // Only the OnDomainPage field is set on this helper.
                eventSinkHelper.m_OnDomainPageDelegate = eventSink;
                this.m_aEventSinkHelpers.Add(eventSinkHelper);
            }
        }
        
        /// <summary>
        /// Unadvises an event sink.
        /// </summary>
        public void remove_OnDomainPage(_DLLUpdateCTRLEvents_OnDomainPageEventHandler eventSink) {
            // Matches on the OnDomainPage field; the other steps are those of remove_OnBeginFile.
            lock (this) {
                if ((m_aEventSinkHelpers != null)) {
                    int count = m_aEventSinkHelpers.Count;
                    for (int index = 0; (index < count); index = (index + 1)) {
                        _DLLUpdateCTRLEvents_SinkHelper eventSinkHelper = ((_DLLUpdateCTRLEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                        if (((eventSinkHelper.m_OnDomainPageDelegate != null) 
                                    && eventSinkHelper.m_OnDomainPageDelegate.Equals(eventSink))) {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                            // With other helpers still advised, the connection point and list stay
                            // as they are.
                            if ((count > 1)) {
                                break;
                            }
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Advises an event sink.
        /// </summary>
        public void add_OnNewDomain(_DLLUpdateCTRLEvents_OnNewDomainEventHandler eventSink) {
            // Same add sequence as add_OnBeginFile, for the OnNewDomain delegate.
            lock (this) {
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                _DLLUpdateCTRLEvents_SinkHelper eventSinkHelper = new _DLLUpdateCTRLEvents_SinkHelper();
                int cookie = 0;
                this.m_ConnectionPoint.Advise(eventSinkHelper, out cookie);
                eventSinkHelper.m_dwCookie = cookie;
                // Only the OnNewDomain field is set on this helper.
                eventSinkHelper.m_OnNewDomainDelegate = eventSink;
                this.m_aEventSinkHelpers.Add(eventSinkHelper);
            }
        }
        
        /// <summary>
        /// Unadvises an event sink.
        /// </summary>
        public void remove_OnNewDomain(_DLLUpdateCTRLEvents_OnNewDomainEventHandler eventSink) {
            // Matches on the OnNewDomain field; the other steps are those of remove_OnBeginFile.
            lock (this) {
                if ((m_aEventSinkHelpers != null)) {
                    int count = m_aEventSinkHelpers.Count;
                    for (int index = 0; (index < count); index = (index + 1)) {
                        _DLLUpdateCTRLEvents_SinkHelper eventSinkHelper = ((_DLLUpdateCTRLEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                        if (((eventSinkHelper.m_OnNewDomainDelegate != null) 
                                    && eventSinkHelper.m_OnNewDomainDelegate.Equals(eventSink))) {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                            // With other helpers still advised, the connection point and list stay
                            // as they are.
                            if ((count > 1)) {
                                break;
                            }
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
        }
        
        // The interface's events, each carried by the add_/remove_ pair above.
        event _DLLUpdateCTRLEvents_OnBeginFileEventHandler _DLLUpdateCTRLEvents_Event.OnBeginFile { add { add_OnBeginFile(value); } remove { remove_OnBeginFile(value); } }
        /// <summary>
        /// Explicit interface implementations, so += and -= through the event interface reach the
        /// add_ and remove_ methods, while callers holding the class type call those methods
        /// directly.
        /// </summary>
        event _DLLUpdateCTRLEvents_OnAllCompletedEventHandler _DLLUpdateCTRLEvents_Event.OnAllCompleted { add { add_OnAllCompleted(value); } remove { remove_OnAllCompleted(value); } }
        event _DLLUpdateCTRLEvents_OnEndFileEventHandler _DLLUpdateCTRLEvents_Event.OnEndFile { add { add_OnEndFile(value); } remove { remove_OnEndFile(value); } }
        event _DLLUpdateCTRLEvents_OnProgressEventHandler _DLLUpdateCTRLEvents_Event.OnProgress { add { add_OnProgress(value); } remove { remove_OnProgress(value); } }
        event _DLLUpdateCTRLEvents_OnURLVerifiedEventHandler _DLLUpdateCTRLEvents_Event.OnURLVerified { add { add_OnURLVerified(value); } remove { remove_OnURLVerified(value); } }
        event _DLLUpdateCTRLEvents_URLVerifyCompletedEventHandler _DLLUpdateCTRLEvents_Event.URLVerifyCompleted { add { add_URLVerifyCompleted(value); } remove { remove_URLVerifyCompleted(value); } }
        event _DLLUpdateCTRLEvents_OnBeforeOpenEventHandler _DLLUpdateCTRLEvents_Event.OnBeforeOpen { add { add_OnBeforeOpen(value); } remove { remove_OnBeforeOpen(value); } }
        event _DLLUpdateCTRLEvents_OnDomainPageEventHandler _DLLUpdateCTRLEvents_Event.OnDomainPage { add { add_OnDomainPage(value); } remove { remove_OnDomainPage(value); } }
        event _DLLUpdateCTRLEvents_OnNewDomainEventHandler _DLLUpdateCTRLEvents_Event.OnNewDomain { add { add_OnNewDomain(value); } remove { remove_OnNewDomain(value); } }
        
        /// <summary>
        /// Stores the COM object as a connection-point container and does no COM calls, so no event
        /// lookup happens until a handler is added.
        /// </summary>
        public _DLLUpdateCTRLEvents_EventProvider(object container) {
            // A container object that does not implement IConnectionPointContainer makes this cast
            // throw an InvalidCastException when the provider is constructed.
            m_ConnectionPointContainer = ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(container));
        }
        
        /// <summary>
        /// Releases resources associated with the object. 
        /// </summary>
        public void Dispose() {
            // Suppresses finalization and does nothing else here. Helpers that are still advised
            // stay registered until their handlers are removed.
            System.GC.SuppressFinalize(this);
        }
    }
}

#pragma warning restore 1591
