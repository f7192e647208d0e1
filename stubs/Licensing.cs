// Stand-in for the maker's licensing library: no key exists, so Check always refuses.
using System;

namespace gardelio.Licensing
{
    public class RegistrationWrapper
    {
        public static DateTime ExpirationDate;
        public string CustomPathForRegistrationFile;
    }

    public class Registration
    {
        public static Registration GlobalRegistrationInstance = new();

        public bool Check(out DateTime expirationDate, out string userDescription)
        {
            expirationDate = RegistrationWrapper.ExpirationDate;
            userDescription = "";
            return false;
        }
    }
}
