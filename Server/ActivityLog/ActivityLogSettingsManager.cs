using Agilent.CyvaVik.Administration;
using Agilent.CyvaVik.Administration.Data;

namespace Agilent.CyvaVik.ActivityLog.Service
{
    /// <summary>
    /// Reads and writes the settings of the activity log (whether it keeps entries).
    /// </summary>
    public class ActivityLogSettingsManager : IActivityLogSettingsManager
    {
        public ActivityLogSettings ReadActivityLogSettings()
        {
            return ActivityLogStore.Read(store => new ActivityLogSettings { IsEnabled = store.Settings.IsEnabled });
        }

        public void WriteActivityLogSettings(ActivityLogSettings settings)
        {
            ActivityLogStore.Update(store =>
            {
                store.Settings = new ActivityLogSettings { IsEnabled = settings.IsEnabled };
                return true;
            });
        }
    }
}
