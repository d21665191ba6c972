using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Input;
using GARTEDOR.Mobile.Core;
using GARTEDOR.Mobile.Resources;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.Models
{
    [PropertyChanged.DoNotNotify]
    public class ExpenseCounterItemModel : INotifyPropertyChanged
    {
        int count;
        ExpenseCount type;
        ICommand itemCommand;

        public int Count
        {
            get
            {
                return count;
            }

            set
            {
                if (count == value)
                {
                    return;
                }

                count = value;
                OnPropertyChanged(Property.Description);
                OnPropertyChanged(Property.Count);
            }
        }

        public ExpenseCount Type
        {
            get
            {
                return type;
            }

            set
            {
                if (type == value)
                {
                    return;
                }

                type = value;
                OnPropertyChanged(Property.Title);
                OnPropertyChanged(Property.Description);
                OnPropertyChanged(Property.ItemImage);
                OnPropertyChanged(Property.Type);
            }
        }

        public string Title
        {
            get
            {
                switch (Type)
                {
                    case ExpenseCount.Box:
                        return Resource.Expense_Count_Title_Box;

                    case ExpenseCount.ReportsDraft:
                        return Resource.Expense_Count_Title_Reports;

                    default:
                        throw new ArgumentException("Wrong ExpenseCount.Type");
                }
            }
        }

        public string Description
        {
            get
            {
                switch (Type)
                {
                    case ExpenseCount.Box:
                        return string.Format(Count == 1 ? Resource.Expense_Count_Description_Box_Single : Resource.Expense_Count_Description_Box, Count);

                    case ExpenseCount.ReportsDraft:
                        return string.Format(Count == 1 ? Resource.Expense_Count_Description_Reports_Single : Resource.Expense_Count_Description_Reports, Count);

                    default:
                        throw new ArgumentException("Wrong ExpenseCount.Type");
                }
            }
        }

        public ImageSource ItemImage
        {
            get
            {
                switch (Type)
                {
                    case ExpenseCount.Box:
                        return ImageResources.Counter_Expense_Box;

                    case ExpenseCount.ReportsDraft:
                        return ImageResources.Counter_Expense_Report;

                    default:
                        throw new ArgumentException("Wrong ExpenseCount.Type");
                }
            }
        }

        public ICommand ItemCommand
        {
            get
            {
                return itemCommand;
            }

            set
            {
                if (Equals(itemCommand, value))
                {
                    return;
                }

                itemCommand = value;
                OnPropertyChanged(Property.ItemCommand);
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
