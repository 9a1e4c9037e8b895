/*
 * Missing-print-server error under the not-found base, so it can be caught alone or with the other
 * missing-record errors. The inner-only constructor reuses the message of inner.
 */
using System;
namespace Agilent.CyvaVik.SharedServices
{
    [Serializable]
    public class PrintServerNotFoundException : EntityNotFoundException
    {
        public PrintServerNotFoundException()
        {
        }

        public PrintServerNotFoundException(string message) : base(message)
        {
        }

        public PrintServerNotFoundException(string message, Exception inner) : base(message, inner)
        {
        }

        public PrintServerNotFoundException(Exception inner) : base(inner.Message, inner)
        {
        }
    }
}
