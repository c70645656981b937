using System;
using StackExchange.Redis;

namespace TravelExternals.Redis
{
    /// <summary>
    /// Gives access to Redis. Every context shares one connection, opened on first use at the
    /// address in the REDIS_CONNECTION setting (localhost:6379 when it is not set).
    /// </summary>
    public class RedisContext
    {
        private static readonly Lazy<ConnectionMultiplexer> _connection = new Lazy<ConnectionMultiplexer>(
            () => ConnectionMultiplexer.Connect(Environment.GetEnvironmentVariable("REDIS_CONNECTION") ?? "localhost:6379"));

        public IDatabase Client { get { return _connection.Value.GetDatabase(); } }

        public RedisContext()
        {
        }

        public static RedisContext GetDefaultContext()
        {
            return new RedisContext();
        }
    }
}
