/*
 * Response to a print request whose Progress lines can be read after the response object exists,
 * so it tracks a one-way Finished state. Finished can only change from false to true, and
 * ProcessId may be set only before that change. Finish walks Progress to its end and then requires
 * Finished to be true. Dispose marks the response finished and disposes Progress if the assigned
 * object is disposable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DalroTo.PersonalPrinting.Protocol.Models.Exceptions;
using DalroTo.PersonalPrinting.Protocol.Models.Structures;
using DalroTo.PersonalPrinting.Protocol.Models.Enums;

namespace DalroTo.PersonalPrinting.Protocol.Models.Responses {
    public class PrintJobResponse : ServerResponse, IDisposable {
        #region Public Properties
        
        public Boolean Finished {
            get { return _finished; }
            set {
                if (_finished == value) return;
                // Setting true again is ignored, while setting false after true throws.
                if (_finished) throw new InvalidOperationException("Cannot unfinish");
                _finished = value;
            }
        }
        private Boolean _finished;

        public Int64? ProcessId {
            get {
                return _processId;
            }
            set {
                CheckNotFinishedYet();
                _processId = value;
            }
        }
        private Int64? _processId;

        public IEnumerable<String> Progress { get; set; }

        public ProgressType ProgressType { get; set; }

        #endregion

        public PrintJobResponse()
            : base() {
            // Starts as an empty array, so Finish walks nothing and Dispose finds nothing to
            // dispose.
            Progress = new String[0];
        }

        #region Public Methods

        public void Finish() {
            if(null != Progress) {
                var enu = Progress.GetEnumerator();
                while(enu != null && enu.MoveNext());
            }
            // Throws if enumerating Progress did not leave the response finished.
            if(!Finished) throw new InvalidOperationException("Did not finish.");
        }

        #endregion

        #region Private Methods

        private void CheckFinished() {
            if(!Finished) throw new InvalidOperationException("Not finished yet. Property cannot be accessed.");
        }

        private void CheckNotFinishedYet() {
            if(Finished) throw new InvalidOperationException("Already finished. Property cannot be set.");
        }

        #endregion

        #region IDisposable Implementation

        public void Dispose() {
            Finished = true;
            var o = Progress as IDisposable;
            if(o != null) o.Dispose();
        }

        #endregion
    }
}
