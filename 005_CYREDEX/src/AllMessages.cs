/*
 * Holds constant error-message texts for board specification input, grouped under nested static
 * classes; two of them carry a {0} composite-format placeholder.
 */
namespace CYREDEX
{
    public static class AllMessages
    {
        public static class BoardSpecs
        {
            public const string WRONG_NUM_OF_BOARDS_IN_PANEL = "Please enter a correct number of boards in panel.";
            /// <summary>
            /// Formatting with an upper bound fills {0}; for example, 8 gives "between 1 and 8".
            /// </summary>
            public const string NUM_BOARDS_BTW_1_AND_N = "Number of boards must be between 1 and {0}";
            public const string WRONG_INNER_CLEARANCE = "Please enter a correct inner layer clearance";
            public const string WRONG_VALUE_FOR_DIFFERENT_DESIGN = "Different Design must be a number between 1 and {0}.";
        }
    }
}
