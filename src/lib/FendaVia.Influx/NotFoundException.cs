/*
 * AuthenticationTests expects it when a refused outgoing call has no remembered token.
 */
using System;

namespace FendaVia.Influx
{
    public class NotFoundException : Exception
    {
        public NotFoundException(string message)
            : base(message)
        {
        }
    }
}
