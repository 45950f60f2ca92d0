/*
 * Refreshes coupons. On success it tells the talk controller to update its coupons; on error an
 * alert shows the error's title and text.
 */
using System;
using fentedor.Dialog;
using UniRx;
using UnityEngine;

namespace Main.Command
{
    public class SpCouponCommand : ITalkCommand
    {
        public SpCouponCommand()
        {
        }

        public void Execute(Bundle bundle)
        {
            new GetCouponUseCase().Execute(false).Subscribe(
            _ =>
            {
                bundle.actorTalkController.CouponUpdata();
            },
            error =>
            {
                // The cast requires the error to be a DataSource.ResponseError; any other type
                // throws here.
                var responseError = (DataSource.ResponseError) error;
                AlertDialog.Builder().Title(responseError.title).Message(responseError.text).Build();
            });
        }
    }
}
