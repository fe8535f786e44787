namespace Gandalf.Managers;

    public enum BatteryLevel
    {
        // Do not change the numbers. This enums represents 
        // the 0-10 value from Battery service.

        NotUsed = -1,

        /// <summary>
        /// 0 means not connected, not empty; an empty battery is 1, so a level test should check
        /// for NotConnected first.
        /// </summary>
        NotConnected = 0,

        Empty = 1,

        Level2 = 2,

        Level3 = 3,

        Level4 = 4,

        /// <summary>
        /// The service scale runs 0 to 10, so 5 is half and 10 is full.
        /// </summary>
        Half = 5,

        Level6 = 6,

        Level7 = 7,

        Level8 = 8,

        Level9 = 9,

        Full = 10,

        /// <summary>
        /// The steps above Empty, counted from the first: a rise to Transition1 leaves Empty.
        /// </summary>
        Transition1 = Level2,

        Transition3 = Level4
    }
