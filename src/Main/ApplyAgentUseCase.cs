/*
 * On each subscription, stores the master's id as the user's main agent, saves the user through
 * UserStore, then emits one Unit and completes.
 */
using System;
using UniRx;
using UnityEngine;
using Main.DataSource;

namespace Main
{
    public class ApplyAgentUseCase
    {
        public IObservable<Unit> Execute(AgentMaster master)
        {
            return Observable.Create<Unit>(observer => {
                UserModel userModel = App.instance.user;
                userModel.mainAgentId = master.id;
                new UserStore().Save(userModel);
                observer.OnNext(Unit.Default);
                observer.OnCompleted();
                return Disposable.Empty;
            });
        }
    }
}
