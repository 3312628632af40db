using CoreEntities.Model;

namespace CoreRepositories.Interfacases
{
    public interface IAccountService
    {
        /// <summary>
        /// The user with this name and password whose active flag equals isActive, or null.
        /// </summary>
        Task<UserV2?> LoginUserV2(string userName, string pass, bool isActive);
    }
}
