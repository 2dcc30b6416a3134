/*
 * Holds the subtotal rule, Quantity times Price, as an expression tree that can be observed or
 * compiled.
 */
using System;
using DynamicDummyObjects.EntityClasses;
using System.Linq.Expressions;

namespace DummyUnitTests.Support
{
    public class Calculations
    {
        static public Expression<Func<OrderDetailEntity, decimal>> CalculateSubtotal()
        {
            return (item) => item.Quantity * item.Price;
        }         
    }
}
