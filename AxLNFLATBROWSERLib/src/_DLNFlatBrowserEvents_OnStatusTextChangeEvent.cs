namespace AxLNFLATBROWSERLib {
    /// <summary>
    ///Event arguments to the OnStatusTextChange handler.
    ///</summary>
    public class _DLNFlatBrowserEvents_OnStatusTextChangeEvent {
        
        /// <summary>
        ///<para>Event parameter text.</para>
        ///</summary>
        public string text;
        
        public _DLNFlatBrowserEvents_OnStatusTextChangeEvent(string text) {
            this.text = text;
        }
    }
}
