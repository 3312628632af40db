/*
 * The users row that AccountService.LoginUserV2 selects, with its Nik.
 */
namespace CoreEntities.Model
{
    public class UserV2
    {
        public long Id { get; set; }
        public string UserName { get; set; } = string.Empty;
        public string Pass { get; set; } = string.Empty;
        public string Nik { get; set; } = string.Empty;
    }
}
