/*
 * Holds the current password and the new one.
 */
namespace _3DMeetingBar.Services.Entities.Normal
{
    public class UpdatePasswordRequest
    {
        public string password { get; set; }
        public string newPassword { get; set; }
    }
}
