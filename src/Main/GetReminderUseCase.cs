/*
 * Passes the reminder request straight to ReminderApi and returns its observable unchanged.
 */
using System;
using UniRx;
using Main.DataSource;

namespace Main
{
    public class GetReminderUseCase
    {        
        public IObservable<ReminderModel[]> Execute()
        {
            return new ReminderApi().Execute();
        }
    }
}
