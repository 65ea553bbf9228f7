/*
 * Drives a 2D physics body up and down from queued requests. Public calls such as PushUp, Sleep
 * and WakeUp only set flags. Update consumes them, first through a sleep/awake state machine and
 * then through a vertical state machine. FixedUpdate then moves the body according to the vertical
 * state and the gravity mode. Speeds come from mass through SetSpeed, which runs on wake-up and
 * whenever a rise, drop or fall setter changes its limits.
 */
using UnityEngine;

namespace Ixrito.CellEngine {
	public class CellBase : MonoBehaviour {

		public enum GRAVITY_MODE{REAL, FAKE, OFF}

		private enum STATE{LIMBO, IDLE, INERT}
		private enum VERTICAL_STATE {RISING, FREE_FALLING, DROPPING}
		private VERTICAL_STATE _verticalState = VERTICAL_STATE.FREE_FALLING;

		/// <summary>
		/// REAL moves the body by forces under a weak physics gravity. FAKE and OFF zero the
		/// gravity and move the body at set speeds, and FAKE also translates it downward while free
		/// falling.
		/// </summary>
		[SerializeField]
		protected GRAVITY_MODE _gravityMode;

		public bool WakeOnStart = true;

		private STATE _state = STATE.LIMBO;

		public bool ImmediateControl = false;
		/// <summary>
		/// Request flags are set by the public methods and consumed in Update. Each stays set until
		/// a state that reads it clears it, or until ResetEvents runs on sleep or wake.
		/// </summary>
		private bool _pushUp;
		private bool _stopPushingUp;
		private bool _pushDown;
		private bool _stopPushingDown;
		private bool _sleep;
		private bool _wakeUp;

		protected bool _awake;


		[SerializeField]
		protected float _mass = 100f;

		/// <summary>
		/// Masses from _minMass up to each *MinMass threshold are scaled into a speed between that
		/// motion's max and min; see SetSpeed.
		/// </summary>
		protected float _minMass = 1f;
		protected float _maxMass = 10000f;
		protected float _pushUpForce = 4f;
		protected float _pushDownForce = 0.2f;
		private float _riseSpeed = 0.5f;
		private float _riseSpeedMax = 3f;
		private float _riseSpeedMin = 0.1f;
		private float _riseSpeedMinMass = 5000f;
		private float _dropSpeed = 0.5f;
		private float _dropSpeedMax = 3f;
		private float _dropSpeedMin = 0.1f;
		private float _dropSpeedMinMass = 5000f;
		private float _fallSpeed = 3f;
		private float _fallSpeedMax = 3f;
		private float _fallSpeedMin = 0.1f;
		private float _fallSpeedMinMass = 5000f;
		private Vector2 _pushForce = new Vector2 (0f,0f);


		[SerializeField]
		protected Rigidbody2D _body;
		public int Group;

		public Vector2 Offset = Vector2.zero;

		public float RiseSpeedMax {get{return _riseSpeedMax;}}
		public float RiseSpeedMin {get{return _riseSpeedMin;}}
		public float RiseSpeedMass {get{return _riseSpeedMinMass;}}
		public float FallSpeedMax {get{return _fallSpeedMax;}}
		public float FallSpeedMin {get{return _fallSpeedMin;}}
		public float FallSpeedMass {get{return _fallSpeedMinMass;}}
		public float RiseSpeed {get{return _riseSpeed;}}
		/// <summary>
		/// Each setter recomputes all three speeds at once from the current mass.
		/// </summary>
		public void SetRiseProperties(float min, float max, float mass) {
			_riseSpeedMin = min;
			_riseSpeedMax = max;
			_riseSpeedMinMass = mass;
			SetSpeed ();
		}
		public void SetDropProperties(float min, float max, float mass) {
			_dropSpeedMin = min;
			_dropSpeedMax = max;
			_dropSpeedMinMass = mass;
			SetSpeed ();
		}
		public void SetFallProperties(float min, float max, float mass) {
			_fallSpeedMin = min;
			_fallSpeedMax = max;
			_fallSpeedMinMass = mass;
			SetSpeed ();
		}
		protected void Start () {
			
		}
		
		// Update is called once per frame
		protected void Update () {
			switch (_state) {
			case STATE.LIMBO:
				if (WakeOnStart == true) {
					_awake = true;
					DoWakeUp();
					_state = STATE.IDLE;
				} else {
					DoSleep();
					_state = STATE.INERT;
				}
				break;
			case STATE.IDLE:
				if (_sleep == true) {
					// Clears requests queued while awake so a stale WakeUp doesn't undo the sleep.
					ResetEvents();
					DoSleep();
					_state = STATE.INERT;
				} else {
					UpdateFallState();
				}
				break;
			case STATE.INERT:
				if (_wakeUp == true) {
					_wakeUp = false;
					_awake = true;
					// Clears requests queued while asleep so stale pushes don't fire after waking.
					ResetEvents();
					DoWakeUp();
					_state = STATE.IDLE;
				}
				break;
			}
		}
		private void UpdateFallState() {
			// At most one transition happens per frame. While free falling, a push up wins over a
			// push down; while rising or dropping, a push the other way wins over the matching
			// stop request.
			switch (_verticalState) {
			case VERTICAL_STATE.FREE_FALLING:
				if (_pushUp == true) {
					_pushUp = false;
					_verticalState = VERTICAL_STATE.RISING;
				} else {
					if (_pushDown == true) {
						_pushDown = false;
						_verticalState = VERTICAL_STATE.DROPPING;
					}
				}
				break;
			case VERTICAL_STATE.RISING:
				if (_pushDown == true) {
					_pushDown = false;
					_verticalState = VERTICAL_STATE.DROPPING;
				} else {
					if (_stopPushingUp == true) {
						_stopPushingUp = false;
						_verticalState = VERTICAL_STATE.FREE_FALLING;
					}
				}
				break;
			case VERTICAL_STATE.DROPPING:
				if (_pushUp == true) {
					_pushUp = false;
					_verticalState = VERTICAL_STATE.RISING;
				} else {
					if (_stopPushingDown == true) {
						_stopPushingDown = false;
						_verticalState = VERTICAL_STATE.FREE_FALLING;
					}
				}
				break;
			}
		}
		void FixedUpdate () {
			// p collects the displacement passed to MovePosition. It is only filled when gravity
			// is not REAL and ImmediateControl is off; otherwise motion goes through forces or
			// Translate.
			Vector2 p = Vector2.zero;
			if (_state == STATE.IDLE) {
				switch (_verticalState) {
				case VERTICAL_STATE.RISING:
					if(_gravityMode == GRAVITY_MODE.REAL) {
						_pushForce.x = 0;
						_pushForce.y = _pushUpForce;
						_body.AddForce(_pushForce, ForceMode2D.Force);
					} else {
						if (ImmediateControl == true) {
							transform.Translate (0, _riseSpeed * Time.fixedDeltaTime, 0);
						} else {
							p.y = _riseSpeed * Time.fixedDeltaTime;
						}
					}
					break;
				case VERTICAL_STATE.DROPPING:
					if (_gravityMode == GRAVITY_MODE.REAL) {
						_pushForce.x = 0;
						_pushForce.y = -_pushDownForce;
						_body.AddForce(_pushForce, ForceMode2D.Force);
					} else {
						if (_gravityMode == GRAVITY_MODE.FAKE) {
							// In FAKE mode, dropping adds the drop speed on top of the constant
							// fake fall, so the cell descends faster than when free falling.
							transform.Translate (0, -(_fallSpeed+_dropSpeed) * Time.fixedDeltaTime, 0);
						} else {
							if (ImmediateControl == true) {
								transform.Translate (0, -_dropSpeed * Time.fixedDeltaTime, 0);
							} else {
								p.y = -_dropSpeed * Time.fixedDeltaTime;
							}
						}
					}
					break;
				case VERTICAL_STATE.FREE_FALLING:
					// REAL relies on the body's weak gravity and OFF leaves the body in place, so
					// only FAKE moves here.
					if (_gravityMode == GRAVITY_MODE.FAKE) {
						transform.Translate (0, -_fallSpeed * Time.fixedDeltaTime, 0);
					}
					break;
				}
				// This runs every fixed step while IDLE and adds Offset each time, so a nonzero
				// Offset moves the body steadily in that direction.
				_body.MovePosition (_body.position + p + Offset);
			}
		}

		private void DoSleep() {
			_awake = false;
			// A kinematic body ignores gravity and forces, which holds the cell still while INERT;
			// FixedUpdate also skips all movement outside IDLE.
			_body.isKinematic = true;

		}
		private void DoWakeUp() {
			_body.isKinematic = false;
			switch (_gravityMode) {
			case GRAVITY_MODE.REAL:
				// A weak physics gravity lets a REAL cell sink slowly between pushes.
				_body.gravityScale = 0.1f;
				break;
			case GRAVITY_MODE.FAKE:
				_body.gravityScale = 0.0f;
				break;
			case GRAVITY_MODE.OFF:
				_body.gravityScale = 0.0f;
				break;
			}
			SetSpeed ();
		}
		private void ResetEvents() {
			_pushUp = false;
			_stopPushingUp = false;
			_pushDown = false;
			_stopPushingDown = false;
			_sleep = false;
			_wakeUp = false;

		}
		public void PushUp() {
			_pushUp = true;
		}
		public void StopPushingUp() {
			_stopPushingUp = true;
		}

		public void PushDown() {
			_pushDown = true;
		}
		public void StopPushingDown() {
			_stopPushingDown = true;
		}
		public void SetDrag(float drag) {
			// Only REAL mode takes the given drag; the other modes move at fixed speeds and keep
			// drag at zero.
			switch (_gravityMode) {
			case GRAVITY_MODE.REAL:
				_body.drag = drag;
				break;
			case GRAVITY_MODE.FAKE:
				_body.drag = 0;
				break;
			case GRAVITY_MODE.OFF:
				_body.drag = 0;
				break;
			}
		}

		public void Sleep() {
			_sleep = true;
		}
		public void WakeUp () {
			_wakeUp = true;
		}
		public void SetPushUpForce(float pushForce) {
			_pushUpForce = pushForce;
		}
		/// <summary>
		/// Speed falls linearly from max toward min as mass grows. With the defaults and mass 100,
		/// prop is 100/(5000-1) ≈ 0.02, so the rise speed is 3 - 0.02*2.9 ≈ 2.94. At mass 5000 or
		/// more, prop is 1 and the speed is the minimum.
		/// </summary>
		protected void SetSpeed() {
			float prop;
			if (_mass >= _riseSpeedMinMass) {
				prop = 1;
			} else {
				prop = _mass/(_riseSpeedMinMass - _minMass);
			}
			_riseSpeed = _riseSpeedMax - (prop * (_riseSpeedMax - _riseSpeedMin));
			
			if (_mass >= _fallSpeedMinMass) {
				prop = 1;
			} else {
				prop = _mass/(_fallSpeedMinMass - _minMass);
			}
			_fallSpeed = _fallSpeedMax - (prop * (_fallSpeedMax - _fallSpeedMin));
			
			
			if (_mass >= _dropSpeedMinMass) {
				prop = 1;
			} else {
				prop = _mass/(_dropSpeedMinMass - _minMass);
			}
			_dropSpeed = _dropSpeedMax - (prop * (_dropSpeedMax - _dropSpeedMin));
		}
	}
}
