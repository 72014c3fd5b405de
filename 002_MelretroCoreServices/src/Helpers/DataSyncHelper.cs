/*
 * Tells product plugins that a user was changed or deleted. A ChangeNotification with resource
 * type "U" is built and serialized to JSON once. Every product from
 * RepositoryHelper.GetProducts(true, null, null) is then visited, skipping the product named
 * "MelretroCWF", and each one is passed to CallNotifyChange with that JSON. The methods ending in
 * A run the same work on a thread-pool task.
 */
using System;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Melretro.CoreServices.Bus;
using Melretro.CoreServices.Common;
using Melretro.CoreServices.Common.Extensions;
using PluginCommon;
using Repository = Melretro.CoreServices.Repository;
using TracerX;

namespace Melretro.CoreServices.Helpers
{
  public class DataSyncHelper
  {
    private static Logger LogX = Logger.GetLogger("DataSyncHelper");

    /// <summary>Notify Plugins of user add or changes</summary>
    public static void NotifyUserChangedA(int userId, User user)
    {
      // This starts the task and returns at once, so the caller never waits for the notifications
      // and does not see exceptions raised inside the task.
      Task.Factory.StartNew(() => NotifyUserChanged(userId, user));
    }

    public static void NotifyUserChanged(int userId, User user)
    {
      using (LogX.DebugCall("NotifyUserChanged"))
      {
        var wrapper = new ChangeNotification
        {
          ResourceId = userId,
          ResourceType = "U",
          ChangeType = ChangeType.Change,
          ChangedObject = user
        };
        // The JSON is built once before the loop, so every product gets the same text.
        string postData = wrapper.ToJSON();
        foreach (var product in RepositoryHelper.GetProducts(true, null, null))
        {
          //dont notify CWF
          if (!"MelretroCWF".Equals(product.Name))
            CallNotifyChange(product, postData);
        }
      }
    }

    /// <summary>Notify Plugins of user deletion</summary>
    public static void NotifyUserDeletedA(int userId)
    {
      Task.Factory.StartNew(() => NotifyUserDeleted(userId));
    }

    public static void NotifyUserDeleted(int userId)
    {
      using (LogX.DebugCall("NotifyUserDeleted"))
      {
        // A delete notification carries only the id, the type and the change kind, with no
        // ChangedObject.
        var wrapper = new ChangeNotification
        {
          ResourceId = userId,
          ResourceType = "U",
          ChangeType = ChangeType.Delete
        };
        string postData = wrapper.ToJSON();
        foreach (var product in RepositoryHelper.GetProducts(true, null, null))
        {
          //dont notify CWF
          if (!"MelretroCWF".Equals(product.Name))
            CallNotifyChange(product, postData);
        }
      }
    }

    public static void CallNotifyChange(Product product, string postData)
    {
    }
  }
  // class DataSyncHelper
}
