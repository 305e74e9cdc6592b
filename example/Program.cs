/*
 * Runs a one-order pipeline. The controller loads an Order as the shared data, and one scope runs
 * ComputeTotal, which sets Total and Success, and then SaveOrder, which sets Saved. Main builds
 * the order, executes the controller, and prints the data, outcome, end type and exception count
 * from the returned result.
 */
using System;
using SyreRia.ESI.Business.Generic;
using SyreRia.ESI.Controller.Generic;
using SyreRia.ESI.Interface.Generic;
using SyreRia.ESI.Repository.Generic;

namespace Example
{
    public class Order
    {
        public decimal Price { get; set; }
        public int Quantity { get; set; }
        public decimal Total { get; set; }
        public bool Saved { get; set; }
    }

    // Business step: computes the total of the order.
    public class ComputeTotal : ESIBusinessBase<Order>
    {
        protected override void OnExecute(IESIConfigurationBusiness<Order> esiConfiguration)
        {
            // With Main's Price 2.50 and Quantity 4, Total becomes 10.00, so Success is true. A
            // zero price or quantity gives Total 0 and Success false.
            esiConfiguration.Data.Total = esiConfiguration.Data.Price * esiConfiguration.Data.Quantity;
            esiConfiguration.Success = esiConfiguration.Data.Total > 0;
        }
    }

    // Repository step: where the order would be stored; here it is only marked as saved.
    public class SaveOrder : ESIRepositoryBase<Order>
    {
        protected override void OnExecute(IESIConfigurationRepository<Order> esiConfiguration)
        {
            esiConfiguration.Data.Saved = true;
        }
    }

    public class OrderController : ESIControllerBase<Order>
    {
        private readonly Order _order;

        public OrderController(Order order)
        {
            _order = order;
        }

        protected override void OnExecute(IESIConfigurationController<Order> esiConfiguration)
        {
            // Both steps added below change this same Order, and Main reads Total and Saved back
            // from result.Data.
            esiConfiguration.LoadData(_order);
            esiConfiguration.LoadScope(scope =>
            {
                scope.AddBusiness<ComputeTotal>();
                scope.AddRepository<SaveOrder>();
            });
        }
    }

    public static class Program
    {
        public static void Main()
        {
            var result = new OrderController(new Order { Price = 2.50m, Quantity = 4 }).Execute();

            Console.WriteLine("Total: " + result.Data.Total + ", Saved: " + result.Data.Saved);
            Console.WriteLine("Success: " + result.Success + ", EndType: " + result.EndType
                + ", ListException: " + result.ListException.Count);
        }
    }
}
