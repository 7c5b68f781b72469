/*
 * Reply holding one user profile: identity, contact and school fields as strings, verification
 * flags as ints, a start time as a long, and the list of classes the user belongs to.
 */
using Dramevio.Common.Requests.Core;
using System.Collections.Generic;

namespace Dramevio.Common.Requests.Dashboard
{
    public class UserDataResponse : DataResponse
    {
        public UserProfile userData;

        public class UserProfile
        {
            /// <summary>
            /// Starts as an empty list, so it is not null when the reply omits it.
            /// </summary>
            public List<StudyClass> classes = new List<StudyClass>();
            public long startLearningDateTime;
            public string schoolId;
            public string schoolName;
            public string role;
            public string userRoleClass;
            public string userName;
            public string nickName;
            public string firstName;
            public string lastName;
            public string gender;
            public string phone;
            public string birthDate;
            public string photoUrl;
            public string nationality;
            public string email;
            public string className;
            /// <summary>
            /// These four flags are ints rather than bools, so checks compare against numbers.
            /// </summary>
            public int verificationRequired;
            public int phoneVerified;
            public int emailVerified;
            public int emptyUnionId;

            public class StudyClass
            {
                public string id;
                public string name;
                public string role;
            }
        }


    }
}
