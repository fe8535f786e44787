/*
 * Draws battery state as a MultiCircleView child whose dot count, fill percentage, fill colour and
 * pulsing follow an AnimatedChargingViewModel. OnPrepareControl reads the charging and low-battery
 * colours once. It then binds Dots.Count to the circle count, BatteryLevel to BatteryLevelSetter
 * and ShouldAnimate to IsCharging. Both setters recompute the fill colour through GetFilledCollor,
 * which depends on the pulsing state.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Gandalf.Areas.Connectivity;
using Gandalf.Areas.Connectivity.Util;
using Gandalf.Droid.Areas.Connectivity;
using Gandalf.Droid.Areas.Connectivity.Extensions;
using Gandalf.Droid.Areas.Connectivity.Util;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.ViewControls.Base;
using Gandalf.Managers;
using Gandalf.SDK.Extensions;
using Gandalf.ViewModels.Common;
using MvvmCross.Binding.BindingContext;
using System;
using System.Linq;
using System.Linq.Expressions;
namespace Gandalf.Droid.Shared.ViewControls.Connectivity
{
    [Register("GNCharging")]
    public class GNCharging : LinearLayoutBase<GNCharging, AnimatedChargingViewModel>
    {
        private Color chargingColor;
        private Color alertColor;
        private MultiCircleView _multiCircleView;

        public GNCharging(Context context)
            : base(context) {
            Initialize();
        }

        public GNCharging(Context context, IAttributeSet attrs)
            : base(context, attrs) {
            Initialize();
        }

        public GNCharging(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle) {
            Initialize();
        }

        private void Initialize() {
            _multiCircleView = new MultiCircleView(Context);
            AddView(_multiCircleView);
        }

        protected override void OnPrepareControl(MvxFluentBindingDescriptionSet<GNCharging, AnimatedChargingViewModel> set) {
            // Colours are captured only here, at bind time, and must be set before the bindings
            // below push values that call GetFilledCollor.
            chargingColor = ViewModel.ChargingColor.ToDroidColor();
            alertColor = ViewModel.LowbatteryColor.ToDroidColor();

            set.Bind(_multiCircleView).For(x => x.ItemCount).To(vm => vm.Dots.Count);
            set.Bind(this).For(x => x.BatteryLevelSetter).To(vm => vm.BatteryLevel);
            set.Bind(this).For(x => x.IsCharging).To(vm => vm.ShouldAnimate);
        }

        public bool IsCharging {
            get { return _multiCircleView.IsPulsing; }
            set {
                _multiCircleView.IsPulsing = value;
                // Set after IsPulsing because GetFilledCollor reads IsCharging, which returns
                // IsPulsing.
                _multiCircleView.FilledColor = GetFilledCollor();
            }
        }

        public BatteryLevel BatteryLevelSetter {
            get => ViewModel.BatteryLevel;
            set {
                // Scales to a percentage of the largest BatteryLevel value: if that were 5, level
                // 3 gives 100*3/5 = 60. When disconnected or without a view model the level is -1,
                // giving -20.
                int batteryLevel = (ViewModel?.IsConnected ?? false) ? (int)value : -1;
                var highestBatteryLevel = (Enum.GetValues(typeof(BatteryLevel)).Cast<BatteryLevel>()
                       .Select(a => (int)a)
                       .OrderBy(a => a)).Last();
                _multiCircleView.FilledColor = GetFilledCollor();
                _multiCircleView.CurrentPrecentage = 100 * batteryLevel / highestBatteryLevel;
            }
        }

        private Color GetFilledCollor() {

            // Alert colour only when not pulsing and the view model's level is 1 or below; pulsing
            // or a null view model keeps the charging colour.
            if (!IsCharging && ViewModel != null && (int)ViewModel.BatteryLevel <= 1) {
                return alertColor;
            } else {
                return chargingColor;
            }
        }
    }
}
