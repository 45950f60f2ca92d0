/*
 * Clears the in-memory login so the next LoginUseCase call contacts the server again; nothing is
 * saved.
 */
using UniRx;
using UnityEngine;
using Main.DataSource;

namespace Main
{
    public class LogoutUseCase
    {
        public void Execute()
        {
            UserModel model = App.instance.user;
            model.login = null;
        }
    }
}
