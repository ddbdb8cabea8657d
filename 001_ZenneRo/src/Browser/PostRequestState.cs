/*
 * Immutable holder for the data a tracked POST needs when its response arrives: addresses for
 * invites, the keep-files flag for removals, or null.
 */
namespace ZenneRo.Browser
{
    using System;
    using System.Net.Mail;

    internal class PostRequestState 
    {
        private readonly object requestData;

        internal PostRequestState(Object requestData)
        {
            this.requestData = requestData;
        }

        internal Object RequestData
        {
            get
            {
                return this.requestData;
            }
        }
    }
}
