/*
 * Tests the repository's soft deletion of instances and alerts. Deleting or clearing only marks a
 * row with deleted_on, and grooming later removes rows marked longer ago than the grooming
 * interval. Creating the same instance or alert again revives the marked row instead of adding a
 * new one. The tests run against a live database through the RepositoryTest base, using its Sql
 * helper for direct queries and backdating.
 */
using System;
using System.Reflection;
using System.Threading;
using Melretro.CoreServices.Common;
using Melretro.CoreServices.Helpers;
using PluginCommon;
using Xunit;

namespace Melretro.CoreServices.Repository.Tests
{
    public class GroomingTests : RepositoryTest
    {
        [Fact]
        public void GroomingRemovesOnlyWhatWasDeletedLongerAgoThanTheInterval()
        {
            // Sets up three instances, of which "old" and "recent" are deleted and "live" is not.
            // It also adds one cleared alert and one open alert.
            var product = RepositoryHelper.CreateProduct(new CreateProduct { Name = "P", Version = "1", InstanceName = "a" });
            string action;
            int old = RepositoryHelper.CreateInstance(new CreateInstance { Name = "old" }, out action).Id;
            int recent = RepositoryHelper.CreateInstance(new CreateInstance { Name = "recent" }, out action).Id;
            RepositoryHelper.CreateInstance(new CreateInstance { Name = "live" }, out action);
            RepositoryHelper.DeleteInstance(old);
            RepositoryHelper.DeleteInstance(recent);
            RepositoryHelper.CreateAlert(new Alert { ProductId = product.Id, InstanceName = "live", Category = "c", Summary = "cleared" });
            RepositoryHelper.ClearAlertsForAGivenProduct(product.Id);
            RepositoryHelper.CreateAlert(new Alert { ProductId = product.Id, InstanceName = "live", Category = "c", Summary = "open" });
            // Backdates by two days the deletion of "old" and of every cleared alert, so that only
            // those are past the interval. "recent" was deleted just now and must survive
            // grooming.
            Sql("UPDATE instances SET deleted_on = deleted_on - interval '2 days' WHERE id = @p0", old);
            Sql("UPDATE alerts SET deleted_on = deleted_on - interval '2 days' WHERE deleted_on IS NOT NULL");

            // The service's loop: the next grooming is due once the period has passed since start.
            Constants.GroomingPeriod = 0;
            // The service is created while the period is zero; then the period is raised to one
            // and 50 ms pass. CheckGrooming is private, so reflection runs one check directly
            // without starting the service's loop.
            var service = new Melretro.CoreServices.CoreServices();
            Constants.GroomingPeriod = 1;
            Thread.Sleep(50);
            typeof(Melretro.CoreServices.CoreServices).GetMethod("CheckGrooming", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(service, null);
            // Polls up to 100 times at 100 ms, about ten seconds in all, until at most one alert
            // is left. The grooming may still be running after CheckGrooming returns.
            for (int i = 0; i < 100 && Convert.ToInt64(Sql("SELECT count(*) FROM alerts")) > 1; i++) Thread.Sleep(100);

            // "old" is gone, but "recent" is still a row, because it was deleted too recently.
            Assert.Equal("live,recent", Sql("SELECT string_agg(name, ',' ORDER BY name) FROM instances"));
            Assert.Equal("open", Sql("SELECT string_agg(summary, ',') FROM alerts"));
            // The repository's own listing hides the deleted "recent", so only "live" shows.
            Assert.Equal(new[] { "live" }, RepositoryHelper.GetProductInstances(null, null, null, null, null).ConvertAll(i => i.Name));
        }

        [Fact]
        public void ADeletedInstanceOrClearedAlertComesBackWhenCreatedAgain()
        {
            var product = RepositoryHelper.CreateProduct(new CreateProduct { Name = "P", Version = "1", InstanceName = "a" });
            string action;
            // The action string reports whether the call created a new row or revived a deleted
            // one.
            int id = RepositoryHelper.CreateInstance(new CreateInstance { Name = "Srv1" }, out action).Id;
            Assert.Equal("created", action);
            RepositoryHelper.DeleteInstance(id);
            // "SRV1" finds the deleted "Srv1", since names match regardless of case. It gets back
            // the same id instead of a new row.
            Assert.Equal(id, RepositoryHelper.CreateInstance(new CreateInstance { Name = "SRV1", Owner = "me" }, out action).Id);
            Assert.Equal("undeleted", action);

            var alert = new Alert { ProductId = product.Id, InstanceName = "Srv1", Category = "cpu", Summary = "high", Severity = 1 };
            RepositoryHelper.CreateAlert(alert);
            RepositoryHelper.ClearAlertsForAGivenProduct(product.Id);
            Assert.Empty(RepositoryHelper.GetAlerts());
            // Creating the cleared alert again revives it with the new severity, leaving a single
            // alert. The lower-case "srv1" filter still finds it.
            alert.Severity = 3;
            RepositoryHelper.CreateAlert(alert);
            var alerts = RepositoryHelper.GetFilteredAlerts(product.Id, "srv1");
            Assert.Equal(3, Assert.Single(alerts).Severity);
            Assert.Empty(RepositoryHelper.GetFilteredAlerts(product.Id + 1, null));
        }
    }
}
