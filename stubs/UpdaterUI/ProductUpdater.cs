// Stands in for the product update engine of UpdaterUI (its update-server client and installer,
// which are not in the tree). Compiled into UpdaterUI. There is no update server, so it lists no
// updates, and a requested update ends as Failed.
using System.Collections.Generic;

namespace UpdaterUI
{
    public class ProductUpdater
    {
        // HRESULT_FROM_WIN32(ERROR_INTERNET_CANNOT_CONNECT): the update server cannot be reached.
        internal const uint E_NO_UPDATE_SERVER = 0x80072EFD;

        public static ProductUpdater Instance { get; } = new ProductUpdater();

        public IList<Update> GetUpdates()
        {
            return new List<Update>();
        }

        public void DoUpdate(Update update)
        {
            update.ModifyUpdateState(UpdateState.Updating);
            update.Error = E_NO_UPDATE_SERVER;
            update.ModifyUpdateState(UpdateState.Failed);
        }

        public void Cancel()
        {
        }
    }
}
