/*
 * Marks the given user as having agreed to the terms and saves the user, then emits one Unit and
 * completes.
 */
using System;
using UniRx;
using Main.DataSource;

//
// アプリ規約に同意するユースケース
//
namespace Main
{
    public class AgreeTermsUseCase
    {
        //--------------------------------------------------------------
        // execute
        //--------------------------------------------------------------
        public IObservable<Unit> Execute(UserModel user)
        {
            // The flag is set and saved on each subscription, not when Execute is called, and
            // saving finishes before the value is emitted.
            return Observable.Create<Unit>(observer =>
            {
                user.terms = 1;
                new UserStore().Save(user);
                observer.OnNext(Unit.Default);
                observer.OnCompleted();
                return Disposable.Empty;
            });
        }
    }
}
