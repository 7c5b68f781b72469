/*
 * Holds a three-level tree: schools contain classes and classes contain users. Each level has an
 * id and a display name, and users also carry a photo URL.
 */
using Dramevio.Common.Requests.Core;
using System.Collections.Generic;

namespace Dramevio.Common.Requests.Dashboard
{
    public class GetManagerSchoolHierarhyResponse : DataResponse
    {
        public class School
        {
            public class Class
            {
                public class User
                {
                    public string userId;
                    public string userName;
                    public string userPhotoUrl;
                }

                public string classId;
                public string className;
                public List<User> users;
            }

            public string schoolId;
            public string schoolName;
            public List<Class> classes;
        }

        public List<School> schools;

    }
}
