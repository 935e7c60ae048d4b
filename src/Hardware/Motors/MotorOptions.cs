/*
 * Carries one motor request in which every field can be unset. An unset speed or time is -1, an
 * unset direction is NotSpecified and an unset port is null. OptionsFromMerging fills unset fields
 * from another set, which lets each MotorController call change only the fields it names.
 */
using Hardware;
using Hardware.Motors;
using ZenvaRio;

namespace Hardware.Motors
{
	public class MotorOptions
	{
		public const int MotorSpeedNotSpecified = -1;
		public const int MotorTimeNotSpecified  = -1;

		public enum MotorOptionsDirection
		{
			MotorOptionsDirectionNotSpecified = 0,
			MotorOptionsDirectionLeft = 1,
			MotorOptionsDirectionRight = 2
		};
		
		
		private const MotorOptionsDirection DefaultMotorDirection = MotorOptionsDirection.MotorOptionsDirectionLeft;
		private const int DefaultMotorSpeed = 8;

		public MotorOptions()
		{
			this.Direction = MotorOptionsDirection.MotorOptionsDirectionNotSpecified;
			this.Port      = null;
			this.Speed     = MotorSpeedNotSpecified;
			this.Time      = MotorTimeNotSpecified;
		}
		
		public MotorOptionsDirection Direction {get; set;}
		public HardwarePort Port {get; set;}
		public int Speed {get; set;}
		public int RawSpeed 
		{
			get
			{
				// An unset speed of -1 yields raw speed 0; otherwise a speed of 8 gives 80.
				if (this.Speed < 0)
				{
					return 0;
				}
				return this.Speed * 10;
			}
			set
			{
				// Integer division drops the last digit, so setting 85 reads back as 80.
				this.Speed = SpeedFromRawSpeed(value);
			}
		}
		public float Time {get; set;}

		public static MotorOptions DefaultOptions()
		{
			MotorOptions options    = new MotorOptions();
			options.Direction       = DefaultMotorDirection;	            
			options.Speed           = DefaultMotorSpeed;
			return options;
		}
		
		public static MotorOptions OptionsFromOptions(MotorOptions options)
		{
			MotorOptions output = new MotorOptions();
			output.Direction = options.Direction;
			// The port reference is shared with the source, not copied.
			output.Port      = options.Port;
			output.Speed     = options.Speed;
			output.Time      = options.Time;
			return output;
		}
		
		public static MotorOptions OptionsFromMerging(MotorOptions newOptions, MotorOptions originOptions)
		{
			MotorOptions output = new MotorOptions();
			// A field from newOptions wins unless it holds its unset marker. In that case
			// originOptions supplies the field, even if it is unset there too.
			output.Direction  = newOptions.Direction   == MotorOptionsDirection.MotorOptionsDirectionNotSpecified ? originOptions.Direction : newOptions.Direction; 
			output.Port       = newOptions.Port        == null ? originOptions.Port : newOptions.Port;
			output.Speed      = newOptions.Speed       == MotorSpeedNotSpecified   ? originOptions.Speed : newOptions.Speed;
			output.Time       = newOptions.Time        == MotorTimeNotSpecified   ? originOptions.Time : newOptions.Time;
			
			return output;
		}

		// A speed is between 0 and 10, a rawSpeed is between 0 and 100. Rawspeed is sent to the brick (LEGO API)
		public static int SpeedFromRawSpeed(int rawSpeed)
		{
			return rawSpeed / 10;
		}
	};
};
