/*
 * Holds one raw bearer token in IMemoryCache under a single fixed key with a ten-minute sliding
 * expiration; the JWT validator writes the last accepted token and the outgoing handler reads it,
 * so all callers share that one entry.
 */
using Microsoft.Extensions.Caching.Memory;
using System;

namespace FendaVia.Influx.Instance.WebServices
{
    public interface ITokenManagerService
    {
        string GetCurrentRawToken();
        void SetRawToken(string token);
    }
    public class TokenManagerService : ITokenManagerService
    {
        private const string TokenCache = "TokenCache";
        private readonly TimeSpan cacheDuration = TimeSpan.FromMinutes(10); 
        private readonly IMemoryCache memoryCache;

        public TokenManagerService(IMemoryCache memoryCache)
        {
            this.memoryCache = memoryCache;
        }

        public string GetCurrentRawToken()
        {
            string rawToken = string.Empty;

            if (memoryCache.TryGetValue(TokenCache, out rawToken))
            {
                return rawToken;
            }
            else
            {
                // Before any Set, or after ten minutes without access, this throws instead of
                // returning an empty string.
                throw new NotFoundException($"[TokenManagerService] Token not found on cache");
            }
        }
        public void SetRawToken(string token)
        {
            string rawToken = string.Empty;

            // An equal token leaves the entry untouched; the TryGetValue read itself renews its
            // sliding window.
            if (!memoryCache.TryGetValue(TokenCache, out rawToken) || rawToken != token)
            {
                var cacheEntryOptions = new MemoryCacheEntryOptions()
                        .SetSlidingExpiration(cacheDuration);
                memoryCache.Set(TokenCache, token, cacheEntryOptions);
            }
        }
    }
}
