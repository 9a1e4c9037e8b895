using System;
using Agilent.CyvaVik.Security.Data;

namespace Agilent.CyvaVik.SharedServices {
    /// <summary>
    /// Represents a filter that is applied on ActivityLog entries.
    /// </summary>
    public sealed class ActivityLogSearchInfo {
        /// <summary>
        /// Initializes a new instance of the <see cref="ActivityLogSearchInfo"/> class.
        /// </summary>
        public ActivityLogSearchInfo() {
            FromTimeUtc = DateTime.UtcNow.AddYears(-1);
            ToTimeUtc = DateTime.UtcNow;
        }

        /// <summary>
        /// Gets or sets the ID of the search target.
        /// </summary>
        /// <value>
        /// The search target ID.
        /// </value>
        public string ObjectId { get; set; }
        /// <summary>
        /// Gets or sets the login user name.
        /// </summary>
        /// <value>The login user name.</value>
        public string User { get; set; }
        /// <summary>
        /// Gets or sets the log category.
        /// </summary>
        /// <value>The log category.</value>
        public ActivityLogSubsystem? Subsystem { get; set; }
        /// <summary>
        /// Gets or sets the start of the time interval.
        /// </summary>
        /// <value>The start time.</value>
        public DateTime FromTimeUtc { get; set; }
        /// <summary>
        /// Gets or sets the end of the time interval.
        /// </summary>
        /// <value>The end time.</value>
        public DateTime ToTimeUtc { get; set; }
        /// <summary>
        /// Gets or sets the fragment of the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description { get; set; }
        /// <summary>
        /// Gets or sets the sort column.
        /// </summary>
        /// <value>The sort column.</value>
        public ActivityLogColumn SortColumn { get; set; }
        /// <summary>
        /// Gets or sets the sort order.
        /// </summary>
        /// <value>The sort order.</value>
        public SortOrder SortOrder { get; set; }
    }
}
