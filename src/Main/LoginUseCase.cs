/*
 * Completes at once if a login is already held. Otherwise it calls LoginApi and stores the login,
 * alert, asset and session on the shared user. It then refreshes coupons before emitting one Unit.
 */
using System;
using UniRx;
using UnityEngine;
using Main.DataSource;

namespace Main
{
    public class LoginUseCase
    {
        public IObservable<Unit> Execute()
        {
            return Observable.Create<Unit>(observer => {
                UserModel userModel = App.instance.user;
                if (userModel.login != null)
                {
                    observer.OnNext(Unit.Default);
                    observer.OnCompleted();
                    return Disposable.Empty;
                }
                new LoginApi().Execute().Subscribe(data => {
                    // The server token is kept only when none is stored yet, so an existing token
                    // is never replaced; the user is saved only in that case.
                    if (string.IsNullOrEmpty(userModel.userToken))
                    {
                        userModel.userToken = data.user.userToken;
                        new UserStore().Save(userModel);
                    }
                    data.login.updatedAt = Time.realtimeSinceStartup;
                    userModel.login = data.login;
                    // An alert or asset missing its required fields clears the previous value
                    // instead of keeping it.
                    if (data.alert.title != null && data.alert.message != null)
                    {
                        userModel.alert = data.alert;
                    }
                    else
                    {
                        userModel.alert = null;
                    }
                    if (data.asset.assetUrl != null)
                    {
                        userModel.asset = data.asset;
                    }
                    else
                    {
                        userModel.asset = null;
                    }
                    userModel.session = data.session;
                    // A coupon failure is swallowed: login still emits and completes, so only
                    // LoginApi errors reach subscribers.
                    new GetCouponUseCase().Execute(false).Subscribe(
                        _ => {
                            observer.OnNext(Unit.Default);
                            observer.OnCompleted();
                        },
                        error => {
                            observer.OnNext(Unit.Default);
                            observer.OnCompleted();
                        });
                }, error => {
                    observer.OnError(error);
                });
                return Disposable.Empty;
            });
        }
    }
}
