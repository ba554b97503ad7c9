/*
 * Holds a group of BaseWorker instances as an ordinary Collection with no extra behavior.
 */
using System.Collections.ObjectModel;

namespace VaultIntegrationProcessor.BLL
{
    public class BaseWorkers : Collection<BaseWorker>
    {
        public BaseWorkers()
        {
        }
    }
}
