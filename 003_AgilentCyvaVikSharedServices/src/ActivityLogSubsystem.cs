namespace Agilent.CyvaVik.SharedServices
{
    /// <summary>
    /// Denotes the type of service that posts activity log entries
    /// </summary>
    public enum ActivityLogSubsystem
    {
        /// <summary>
        /// A system service
        /// </summary>
        System,

        /// <summary>
        /// The EDIS Instrument management service
        /// </summary>
        InstrumentManagement,

        /// <summary>
        /// An EDIS instrument
        /// </summary>
        Instrument,

        /// <summary>
        /// The ECM Project mangement system
        /// </summary>
        ProjectManagement,

        /// <summary>
        /// The ECM Instument controller
        /// </summary>
        InstrumentController,

        /// <summary>
        /// The ECM Project User management system
        /// </summary>
        User,

        /// <summary>
        /// The ECM Project Group management system
        /// </summary>
        Group,

        /// <summary>
        /// The ECM Project Role management system
        /// </summary>
        Role,

        /// <summary>
        /// The ECM Project Security management system
        /// </summary>
        Security,

        /// <summary>
        /// The Printer
        /// </summary>
        Printer,

        /// <summary>
        /// The Licensing
        /// </summary>
        License,
    }
}
