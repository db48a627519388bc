/*
 * Lazily creates one Random on the first Instance call and returns that same object afterwards, so
 * all callers share a single sequence rather than each creating its own.
 */
using System;

namespace RingToneMaker.Utils
{
    public class WPRandom
    {
        #region Static Variables
        private static Random _random = null;
        #endregion

        #region Static Fields
        public static int[] librarySongIndex;
        #endregion

        #region Public Methods
        public static Random Instance()
        {
            if (_random == null)
                _random = new Random();
            return _random;
        }
        #endregion

        public static int imageMainView = 0;
        public static int imageEditorView = 0;
    }
}
