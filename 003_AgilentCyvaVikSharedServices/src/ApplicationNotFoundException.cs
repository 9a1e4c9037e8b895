/*
 * Missing-application error that can also carry a Key for the lookup that failed. Key stays null
 * unless one of the key-taking constructors or the setter fills it.
 */
using System;
namespace Agilent.CyvaVik.SharedServices
{
    [Serializable]
    public class ApplicationNotFoundException : EntityNotFoundException
    {
        public ApplicationNotFoundException()
        {
        }

        public ApplicationNotFoundException(string message) : base(message)
        {
        }

        public ApplicationNotFoundException(string message, string key)
            : base(message)
        {
            Key = key;
        }

        /// <summary>
        /// Goes through the base chain, which takes its message from inner, so inner must not be
        /// null.
        /// </summary>
        public ApplicationNotFoundException(Exception inner) : base(inner)
        {
        }

        public ApplicationNotFoundException(string message, Exception inner) : base(message, inner)
        {
        }

        public string Key { get; set; }

        public ApplicationNotFoundException(string message, string key, Exception inner)
            : base(message, inner)
        {
            Key = key;
        }
    }
}
