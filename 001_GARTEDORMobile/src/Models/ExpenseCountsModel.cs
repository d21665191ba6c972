using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using Newtonsoft.Json;

namespace GARTEDOR.Mobile.Models
{
    [PropertyChanged.DoNotNotify]
    public class ExpenseCountsModel : INotifyPropertyChanged
    {
        int expensesPending;
        int expensesReportsDraft;

        [JsonProperty(PropertyName = "userPendingExpenses")]
        public int ExpensesPending
        {
            get
            {
                return expensesPending;
            }

            set
            {
                if (expensesPending == value)
                {
                    return;
                }

                expensesPending = value;
                OnPropertyChanged(Property.ExpensesPending);
            }
        }

        [JsonProperty(PropertyName = "userDraftExpenses")]
        public int ExpensesReportsDraft
        {
            get
            {
                return expensesReportsDraft;
            }

            set
            {
                if (expensesReportsDraft == value)
                {
                    return;
                }

                expensesReportsDraft = value;
                OnPropertyChanged(Property.ExpensesReportsDraft);
            }
        }

        [field: NonSerialized]
        [method: GeneratedCode("PropertyChanged.Fody", "4.1.0.0")]
        [GeneratedCode("PropertyChanged.Fody", "4.1.0.0")]
        public event PropertyChangedEventHandler PropertyChanged;

        [GeneratedCode("PropertyChanged.Fody", "4.1.0.0")]
        [DebuggerNonUserCode]
        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            var handler = PropertyChanged;

            if (handler != null)
            {
                handler(this, eventArgs);
            }
        }
    }
}
