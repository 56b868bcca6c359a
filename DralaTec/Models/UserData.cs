/*
 * Plain property bag describing a logged-in user; SessionKey is Guid.Empty when unset, while
 * ObjectID can be null.
 */
using System;

namespace DralaTec.Models
{
    public class UserData
    {
        public Guid? ObjectID { get; set; }

        public string ObjectName { get; set; }

        public string LoginName { get; set; }

        public Guid SessionKey { get; set; }

        public string Message { get; set; }

        public int UserType { get; set; }

        public int UpdatePw { get; set; }
    }
}
