/*
 * Queued file requests (load, save, delete) that PlatformManager runs one at a time, from the head
 * of its list. On the first frame an order is at the head, `Init(PlatformBase)` hands the request
 * to the platform. On later frames `Update` runs until `IsComplete` is true, and then the order is
 * dropped. Completion is signalled when the platform invokes the `completeCall` it was given.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace pan
{
    public class PM_Order
    {
        public enum OrderType
        {
            Load,
            Save,
            Delete
        }

        public OrderType orderType;
        public string paramString = "";
        public object paramObject;
        public Action completeCall;
        public Action<PM_Order> completeSelfFlag;
        /// <summary>
        /// Accumulates unscaled time while the order is in progress, so it keeps counting even when
        /// a lockdown sets `Time.timeScale` to 0.
        /// </summary>
        float taskTime = 0;
        bool initiatedFlag = false;
        bool completedFlag = false;
        int randomValue = 666;
        public bool enableDirtySaveTest;

        PlatformBase currentPlatform;

        public PM_Order(OrderType orderType, string paramString)
        {
            this.orderType = orderType;
            this.paramString = paramString;
        }

        public PM_Order(OrderType orderType, string paramString, Action completeCall)
        {
            this.orderType = orderType;
            this.paramString = paramString;
            this.completeCall += completeCall;
        }

        public PM_Order(OrderType orderType, string paramString, Action<PM_Order> completeCall)
        {
            this.orderType = orderType;
            this.paramString = paramString;
            // Orders built this way start with a null `completeCall`. It becomes just
            // `FlagAsCompleted` once `Init` runs, and the caller is then reached through
            // `completeSelfFlag` with the finished order.
            completeSelfFlag += completeCall;
        }

        public PM_Order(OrderType orderType, string paramString, object paramObject, Action completeCall)
        {
            this.orderType = orderType;
            this.paramString = paramString;
            this.completeCall = completeCall;
            this.paramObject = paramObject;
        }

        internal void Init()
        {
            initiatedFlag = true;
        }

        internal bool Initiated()
        {
            return initiatedFlag;
        }

        internal void Update()
        {
            taskTime += Time.unscaledDeltaTime;
        }

        void LoadCompleteAction()
        {
            Debug.Log("-=Test LOAD Complete - retrieved: " + PlatformManager.GetLoadFile("TestFile101"));
        }

        void SaveCompleteAction()
        {
            Debug.Log("-=Test Save Complete - random seed: " + randomValue);
        }

        internal bool IsComplete()
        {
            return completedFlag;
        }

        /// <summary>
        /// Runs as part of `completeCall`. If the platform finishes synchronously (as
        /// `PlatformNoSave` does), this fires inside `Init`, before `initiatedFlag` is set. The
        /// order is still removed on a later frame, once `PlatformManager.UpdateOrders` sees it
        /// initiated and complete.
        /// </summary>
        internal void FlagAsCompleted()
        {
            completedFlag = true;
            if (completeSelfFlag != null)
            {
                completeSelfFlag.Invoke(this);
            }
        }

        internal void Init(PlatformBase currentPlatform)
        {
            // The order's own completion is chained onto the caller's callback, so the platform
            // only ever needs to invoke the single delegate it receives.
            completeCall += FlagAsCompleted;
            this.currentPlatform = currentPlatform;
            switch (orderType)
            {
                case OrderType.Save:
                    // A payload that is not a string reaches the platform as null, because of the
                    // `as` cast.
                    currentPlatform.WriteSave(paramString, paramObject as string, completeCall);
                    break;
                case OrderType.Delete:
                    if (currentPlatform != null)
                    {
                        currentPlatform.deleteSave(paramString, completeCall);
                    }
                    break;
                case OrderType.Load:
                    currentPlatform.LoadFile(paramString, completeCall);
                    break;
                default:
                    break;
            }

            Init();
        }

        /// <summary>
        /// Used by `PlatformManager.AddOrder` to skip duplicates. `paramObject` is compared by
        /// reference, and `completeCall` by delegate equality. An order that has already run `Init`
        /// carries its own `FlagAsCompleted` in `completeCall`, so it never matches a freshly built
        /// order.
        /// </summary>
        internal bool EqualsTo(PM_Order n)
        {
            return orderType == n.orderType && paramString == n.paramString && paramObject == n.paramObject && completeCall == n.completeCall;
        }
    }
}
