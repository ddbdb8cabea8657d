/*
 * Holds one analytics notification (a type, an optional category, string parameters and long
 * values) and turns it into a query-style payload. Payload writes the parameters, then the
 * category pair, then the values, each as key=value joined by ampersands. The category key is
 * captured at construction, while the category name is read each time Payload is read. Equality
 * and hashing use the type, category, parameters and values, not the captured key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Bravaza.Common;
using Bravaza.Services.Analytics;

namespace Bravaza.Services.Analytics
{
    internal class AnalyticsNotification
    {

        private readonly string notificationType;
        private readonly IAnalyticsCategory category;
        private readonly string categoryKey;
        private readonly PairList<string, string> parameters;
        private readonly PairList<string, long> values;

        internal AnalyticsNotification(string notificationType,  IAnalyticsCategory category,  PairList<string, string> parameters,
            PairList<string, long> values)
        {

            this.notificationType = notificationType;
            this.category = category;
            // The key is read when the notification is made: the client sets Key again on the
            // shared category for later notifications.
            this.categoryKey = category == null ? null : category.Key;
            this.parameters = parameters;
            this.values = values;
        }

        #region Properties

        /// <summary>
        /// Example: parameters a=1, a category whose key was "cat" and whose name is "Nav", and
        /// values n=5 give "a=1&amp;cat=Nav&amp;n=5". Each pair ends with an ampersand, and the
        /// final Substring drops the last one.
        /// </summary>
        internal string Payload
        {
            get
            {
                StringBuilder buffer = new StringBuilder();

                foreach (KeyValuePair<string, string> it in Parameters)
                {
                    buffer.Append(it.Key);
                    buffer.Append("=");
                    buffer.Append(it.Value);
                    buffer.Append("&");
                }

                // Pairs the key captured in the constructor with the category's current name, so a
                // later change to the shared category's Key does not reach this payload.
                if (Category != null)
                {
                    buffer.Append(categoryKey).Append("=");
                    buffer.Append(Category.Name).Append("&");
                }


                foreach (KeyValuePair<string, long> it in Values)
                {
                    buffer.Append(it.Key);
                    buffer.Append("=");
                    buffer.Append(it.Value);
                    buffer.Append("&");
                }

                String temp = buffer.ToString();
                return temp.Substring(0, temp.Length - 1);
            }
        }

        internal string NotificationType
        {
            get { return notificationType; }
        }

        internal IAnalyticsCategory Category
        {
            get { return category; }
        }

        internal PairList<string, string> Parameters
        {
            get { return parameters; }
        }

        internal PairList<string, long> Values
        {
            get { return values; }
        }

        #endregion

        #region Object methods

        public override bool Equals(Object obj)
        {
            return Equals(obj as AnalyticsNotification);
        }

        public bool Equals(AnalyticsNotification other)
        {
            if (other == null)
            {
                return false;
            }
            
            // The captured categoryKey is left out of the comparison, so two equal notifications
            // can still give payloads whose category keys differ.
            if (notificationType.Equals(other.NotificationType))
            {
                return (Category == null ? other.Category == null : Category.Equals(other.Category)) &&
                       Parameters.Equals(other.Parameters) && Values.Equals(other.Values);
            }
            return false;
        }

        public override int GetHashCode()
        {
            // Sums the hashes of the same four fields that Equals compares, with a missing
            // category counting as zero.
            return notificationType.GetHashCode() + (Category == null ? 0 : Category.GetHashCode()) + Parameters.GetHashCode() +
                   Values.GetHashCode();
        }

        public override String ToString()
        {
            // The sections are appended with no separator between them. Category, Parameters and
            // Values are rendered through their own ToString.
            StringBuilder buffer = new StringBuilder(notificationType);
            buffer.Append("Category: ").Append(Category);
            buffer.Append("Parameters: [").Append(Parameters).Append("]");
            buffer.Append("Values: [").Append(Values).Append("]");
            return buffer.ToString();
        }

        #endregion
    }
}
