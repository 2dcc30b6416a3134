/*
 * Keeps an OrderDetailEntity's Subtotal in step with Quantity times Price: the constructor
 * observes the expression through Obtics, and each PropertyChanged from the resulting value
 * provider copies the new value into Subtotal.
 */
using Obtics.Collections;
using DynamicDummyObjects.EntityClasses;
using Obtics.Values;
using System.ComponentModel;

namespace DummyUnitTests.Support
{
    public class LiveCalculation
    {
        OrderDetailEntity Item;
        IValueProvider ObticsProvider;

        public LiveCalculation(OrderDetailEntity item)
        {
            Item = item;

            ObticsProvider = ExpressionObserver<OrderDetailEntity>.Execute<decimal>(Item, Calculations.CalculateSubtotal());

            (ObticsProvider as INotifyPropertyChanged).PropertyChanged += new PropertyChangedEventHandler(ObticsProvider_PropertyChanged);

            // Sets Subtotal once at construction, before any change event has fired.
            Recalculate();
        }

        void Recalculate()
        {
            Item.Subtotal = (decimal)ObticsProvider.Value;
        }

        void ObticsProvider_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Recalculate();
        }
    }
}
