using System.Runtime.InteropServices.WindowsRuntime;

namespace ValmeTec.Sports.Services.TypeDefs
{
    /// <summary>
    /// ClusterConfigType is a Data Transfer Object containing information about an game's setting
    /// </summary>
    public sealed class ClusterConfigType
    {
        /// <summary>
        /// Args is stored as given. ReadOnlyArray marks the array as input-only for Windows Runtime
        /// callers.
        /// </summary>
        public ClusterConfigType(string clusterId, [ReadOnlyArray] string[] args)
        {
            ClusterId = clusterId;
            Args = args;
        }
        
        /// <summary>
        /// Gets the Cluster Id for this Cluster
        /// </summary>
        public string ClusterId { get; private set; }

        /// <summary>
        /// Gets the arguments that are passed in for this cluster.
        /// </summary>
        public string[] Args { get; private set; }
    }
}
