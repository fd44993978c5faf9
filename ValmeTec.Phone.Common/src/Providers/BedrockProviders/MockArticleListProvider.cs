/*
 * Stands in for an article list provider with a fixed list of four article ids and no source.
 */
using ValmeTec.Phone.Common.Mock;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ValmeTec.Phone.Common.Providers.BedrockProviders
{
    public sealed class MockArticleListProvider : IArticleListProvider
    {
        public MockArticleListProvider()
        {
        }
        public async Task<List<string>> GetArticleList()
        {
            return new List<string>() { "269175721", "269180128", "269185946", "269180975" };
        }

        public async Task<string> GetSource()
        {
            // Callers get null instead of a source name.
            return null;
        }
    }
}
