// Stands in for the antivirus definitions update engine of UpdaterUI (its update-server client and
// installer, which are not in the tree). Compiled into UpdaterUI. There is no update server, so it
// lists no updates, and a requested update ends as Failed.
using System.Collections.Generic;

namespace UpdaterUI
{
    public class AntivirusUpdater
    {
        public static AntivirusUpdater Instance { get; } = new AntivirusUpdater();

        public IList<Update> GetUpdates()
        {
            return new List<Update>();
        }

        public void DoUpdate(Update update)
        {
            update.ModifyUpdateState(UpdateState.Updating);
            update.Error = ProductUpdater.E_NO_UPDATE_SERVER;
            update.ModifyUpdateState(UpdateState.Failed);
        }

        public void Cancel()
        {
        }
    }
}
