/*
 * Exposes the current UTC time through one shared static provider instance that callers read
 * through ServerTime.S.
 */
using System;
using Shared;

namespace Shared
{
    
	public class RealTimeProvider
	{
        public RealTimeProvider()
        {
        }

        public DateTime DateTime
        {
            get
            {
                // Read again on every access, so two reads can differ.
                return DateTime.UtcNow;
            }
        }
	}

    public static class ServerTime
    {
        public static RealTimeProvider S = new RealTimeProvider();
    }
}
