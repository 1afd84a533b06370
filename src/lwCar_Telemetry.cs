/*
 * Debug readout for a target car: friction-curve, anti-roll-bias and suspension graphs on
 * GUICanvas textures, debug lines at each wheel contact, and a multi-line text summary. Start
 * fills the canvases with grids and saves them as backgrounds. The two Update*Curves methods
 * restore those backgrounds and redraw the curves, and Update calls them only when the car's live
 * settings differ from the copies saved at the last redraw. FixedUpdate rebuilds the text in
 * m_sDescription, carrying speeds and peak angular velocity from step to step. The Draw* helpers
 * place the canvases and stretch small coloured tiles over them as live level bars.
 */
using UnityEngine;

[AddComponentMenu("Crazy Cars/Car/Telemetry")]
public class lwCar_Telemetry : MonoBehaviour
{
    /// <summary>
    /// Car being inspected. When unset, Update returns at once and DoTelemetry leaves the
    /// description empty.
    /// </summary>
    public lwCar_Control Target;
    /// <summary>
    /// Gates only the text readout built in DoTelemetry; graph redraws in Update run whatever its
    /// value.
    /// </summary>
    public bool Enabled = false;
    /// <summary>
    /// Turns on the per-wheel contact lines and the centre-of-mass cross drawn in Update.
    /// </summary>
    public bool Gizmos = false;
    /// <summary>
    /// Adds a blue contact-velocity line per wheel, and only while Gizmos is also on.
    /// </summary>
    public bool Velocity = false;
    public bool Curves = false;
	public GUIStyle m_Style = new GUIStyle();

    /// <summary>
    /// Friction graphs for forward and sideways slip, each restored from its saved grid before a
    /// curve is drawn on it.
    /// </summary>
    private GUICanvas m_graphF;
    private GUICanvas m_graphS;
    private GUICanvas m_graphStabF;
    private GUICanvas m_graphStabR;
    private GUICanvas m_graphSpring;
    /// <summary>
    /// Solid 16x16 tiles in green, yellow and red that the Draw* helpers stretch into level bars by
    /// threshold.
    /// </summary>
    private GUICanvas m_graphBar0;
    private GUICanvas m_graphBar1;
    private GUICanvas m_graphBar2;

    /// <summary>
    /// Pixel size of the two friction graphs.
    /// </summary>
    private int SizeX = 160; 
    private int SizeY = 64;

    /// <summary>
    /// Copies of the curves last drawn, compared field by field with the live ones in Update to
    /// decide on a redraw.
    /// </summary>
    private lwCar_Wheel.lwCar_FrictionCurve SavedForwardCurve = new lwCar_Wheel.lwCar_FrictionCurve();
    private lwCar_Wheel.lwCar_FrictionCurve SavedSidewaysCurve = new lwCar_Wheel.lwCar_FrictionCurve();

    /// <summary>
    /// Forward extremumSlip used for the last forward graph. It starts at 1, matching Update's
    /// default Ratio when there is no collider.
    /// </summary>
    private float savedForwardScale = 1.0f;
    /// <summary>
    /// Bias values last drawn on the stabilizer graphs.
    /// </summary>
    private float SavedStabBarFront = 1.0f;
    private float SavedStabBarRear = 1.0f;

    private string m_sDescription = string.Empty;
    /// <summary>
    /// Previous step's longitudinal and lateral speed; acceleration is the change from these
    /// divided by the step time.
    /// </summary>
    private float m_LastSpeedMS = 0;
    private float m_LastSpeedLatMS = 0;
    /// <summary>
    /// Largest absolute angular velocity seen on each axis. Nothing in this class lowers it again.
    /// </summary>
    private Vector3 m_MaxAngularVelocity = Vector3.zero;

    // Use this for initialization
    void Start()
    {
    	// These canvases must exist before UpdateFrictionCurves and UpdateStabBarCurves run
    	// further down, since both restore and draw on them.
    	m_graphF = new GUICanvas( SizeX, SizeY, 10.0f, 10.0f );
    	m_graphS = new GUICanvas( SizeX, SizeY, 10.0f, 25.0f );
    	
    	m_graphF.SetAlpha( 0.5f );
    	m_graphS.SetAlpha( 0.5f );

    	// Forward
    	m_graphF.Clear( Color.black );
    	m_graphF.Grid( 1.0f, 2.0f, new Color( 0.0f, 0.2f, 0.0f ) ); 
    	
    	// Brighter horizontal guides every 10 units up the canvas height, starting at 10.
    	for( int i = 10; i < m_graphF.CanvasHeight(); i += 10 )
        {
            m_graphF.LineX( i, new Color( 0.0f, 0.5f, 0.0f ) );
        }

    	// Save stores grid and guides as the background that Restore brings back before each
    	// redraw, so old curves don't pile up.
    	m_graphF.Save();
    	
    	// Sideways
    	m_graphS.Clear( Color.black );
    	m_graphS.Grid( 1.0f, 2.0f, new Color( 0.0f, 0.2f, 0.0f ) ); 
    	
    	for( int i = 10; i < m_graphS.CanvasHeight(); i += 10 )
        {
            m_graphS.LineX( i, new Color( 0.0f, 0.5f, 0.0f ) );
        }

    	m_graphS.Save();
    	
    	// Stabilizer
    	m_graphStabF = new GUICanvas( 96, 64, 1.0f, 1.0f );
    	m_graphStabR = new GUICanvas( 96, 64, 1.0f, 1.0f );

    	m_graphStabF.SetAlpha( 0.5f );
    	m_graphStabR.SetAlpha( 0.5f );
    	
    	// Forward
    	m_graphStabF.Clear( Color.black );
    	m_graphStabF.Grid( 0.25f, 0.25f, new Color( 0.0f, 0.2f, 0.0f ) ); 
    	m_graphStabF.Save();
    	
    	// Rear
    	m_graphStabR.Clear( Color.black );
    	m_graphStabR.Grid( 0.25f, 0.25f, new Color( 0.0f, 0.2f, 0.0f ) ); 
    	m_graphStabR.Save();

        // Without a target at this point, the curves are first drawn by Update once the live
        // values differ from the saved defaults.
        if (Target != null)
        {
            UpdateFrictionCurves();
            UpdateStabBarCurves();
        }

        // Spring/Damper
        m_graphSpring  = new GUICanvas( 32, 64, 1.0f, 1.0f );
        m_graphSpring.SetAlpha( 0.5f );
        m_graphSpring.Clear( Color.black );
        m_graphSpring.Grid( 0.5f, 0.25f, new Color( 0.0f, 0.2f, 0.0f ) ); 
        m_graphSpring.Save();
        
        // Performance bars
        m_graphBar0 = new GUICanvas( 16, 16, 1.0f, 1.0f );
        m_graphBar0.Clear( new Color( 0.0f, 0.5f, 0.0f, 0.5f ));
        m_graphBar1 = new GUICanvas( 16, 16, 1.0f, 1.0f );
        m_graphBar1.Clear( new Color( 0.5f, 0.5f, 0.0f, 0.5f ));
        m_graphBar2 = new GUICanvas( 16, 16, 1.0f, 1.0f );
        m_graphBar2.Clear( new Color( 0.75f, 0.0f, 0.0f, 0.5f ));
    }

    /// <summary>
    /// Exact float comparison, so any change at all to grip, range, drift or slope counts as a new
    /// curve.
    /// </summary>
    bool IsSameCurve(lwCar_Wheel.lwCar_FrictionCurve c1, lwCar_Wheel.lwCar_FrictionCurve c2)
    {
        return	c1.grip == c2.grip &&
                c1.gripRange == c2.gripRange &&
                c1.drift == c2.drift &&
                c1.driftSlope == c2.driftSlope;
    }

    /// <summary>
    /// Copies values into an existing saved object rather than keeping a reference to the live
    /// curve.
    /// </summary>
    void CloneCurve(lwCar_Wheel.lwCar_FrictionCurve original, lwCar_Wheel.lwCar_FrictionCurve cloned)
    {
        cloned.grip = original.grip;
        cloned.gripRange = original.gripRange;
        cloned.drift = original.drift;
        cloned.driftSlope = original.driftSlope;
    }

    /// <summary>
    /// The graphs show the front-left wheel only. Grey vertical lines mark its peak and maximum
    /// slip. The forward curve is scaled by the collider's forwardFriction.extremumSlip, the value
    /// Update watches as Ratio. When the collider is missing nothing is drawn or saved, so the
    /// saved copies stay unchanged.
    /// </summary>
    void UpdateFrictionCurves()
    {
        if (Target.WheelFL.getWheelCollider() != null)
        {
            // Forward
            m_graphF.Restore();

            // Peek Slip / Optimum Peek Slip
            m_graphF.LineY(Target.WheelFL.getForwardPeakSlip(), Color.gray);
            m_graphF.LineY(Target.WheelFL.getForwardMaxSlip(), Color.gray);
            lwCar_WheelFriction.DrawScaledFrictionCurve(m_graphF, lwCar_WheelFriction.MCforward, Target.ForwardWheelFriction, Target.WheelFL.getWheelCollider().forwardFriction.extremumSlip, Color.green);

            // Clone Forward Curve
            CloneCurve(Target.ForwardWheelFriction, SavedForwardCurve);

            // Sideways
            m_graphS.Restore();
            lwCar_WheelFriction.DrawFrictionCurve(m_graphS, lwCar_WheelFriction.MCsideways, Target.SidewaysWheelFriction, Color.green);
            m_graphS.LineY(Target.WheelFL.getSidewaysPeakSlip(), Color.gray);
            m_graphS.LineY(Target.WheelFL.getSidewaysMaxSlip(), Color.gray);

            // Clone Sideways Curve
            CloneCurve(Target.SidewaysWheelFriction, SavedSidewaysCurve);
        }
    }

    /// <summary>
    /// Draws each bar's AntiRollBias as a curve across the unit square and records it, so Update's
    /// comparison matches until the bias changes again.
    /// </summary>
    void UpdateStabBarCurves()
    {
        // Stabilizer bar curve; an axle without a bar keeps its blank grid.
        if (Target.AntiRollFront)
        {
            m_graphStabF.Restore();
            m_graphStabF.BiasCurve(Vector2.zero, Vector2.one, Target.AntiRollFront.AntiRollBias, Color.green);
            SavedStabBarFront = Target.AntiRollFront.AntiRollBias;
        }

        if (Target.AntiRollRear)
        {
            m_graphStabR.Restore();
            m_graphStabR.BiasCurve(Vector2.zero, Vector2.one, Target.AntiRollRear.AntiRollBias, Color.green);
            SavedStabBarRear = Target.AntiRollRear.AntiRollBias;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Unity's bool conversion also treats a destroyed target as missing.
        if (!Target)
            return;

        // Forward slip scale
        float Ratio = 1;

        if (Target.WheelFL.getWheelCollider() != null)
            Ratio = Target.WheelFL.getWheelCollider().forwardFriction.extremumSlip;

        if (Target)
        {
            // Redraw when either curve or the forward scale changed. Storing Ratio afterwards
            // makes the next frame compare equal.
            if ( !IsSameCurve(Target.ForwardWheelFriction, SavedForwardCurve) ||
                 !IsSameCurve(Target.SidewaysWheelFriction, SavedSidewaysCurve) ||
                 Ratio != savedForwardScale
               )
            {
                UpdateFrictionCurves();
                savedForwardScale = Ratio;
            }
        }

        // Stabilizer bar curve
        if ((Target.AntiRollFront && Target.AntiRollFront.AntiRollBias != SavedStabBarFront) || (Target.AntiRollRear && Target.AntiRollRear.AntiRollBias != SavedStabBarRear))
        {
            UpdateStabBarCurves();
        }

        // Debug.DrawLine with no duration lasts one frame, so these lines are redrawn every
        // Update.
        if ( Gizmos == true )
        {
            // Draw Telemetry
            DoWheelGizmos(Target.WheelFL);
            DoWheelGizmos(Target.WheelFR);
            DoWheelGizmos(Target.WheelRL);
            DoWheelGizmos(Target.WheelRR);

            // Draw center of mass
            Vector3 cm = Target.CenterOfMass.position;
            Vector3 cmf = Target.transform.forward * 0.05f;
            Vector3 cmu = Target.transform.up * 0.05f;
            Vector3 cmr = Target.transform.right * 0.05f;
            
            Debug.DrawLine(cm-cmf, cm+cmf, Color.white);
            Debug.DrawLine(cm-cmu, cm+cmu, Color.white);
            Debug.DrawLine(cm-cmr, cm+cmr, Color.white);
        }
    }

    /// <summary>
    /// Only the magnitude matters: at most 1 is green, below 2 yellow, else red. For example -1.5
    /// gives 1.5, which is yellow.
    /// </summary>
    Color GetSlipColor(float Slip)
    {
        Slip = Mathf.Abs(Slip);

        if (Slip <= 1.0)
            return Color.green;
        else if (Slip < 2.0)
            return Color.yellow;
        else
            return Color.red;
    }

    /// <summary>
    /// Builds one text line for a wheel. Compression is whatever value the caller passes;
    /// DoTelemetry passes the anti-roll bar extension. Grounded wheels also show contact force, raw
    /// slips and slip ratios. A format like {1,4:0.} pads to 4 characters with no decimals, so
    /// 523.6 rpm shows as " 524".
    /// </summary>
    string DoWheelTelemetry(lwCar_Wheel Wheel, float Compression)
    {
        WheelHit Hit;
        WheelCollider WheelCol = Wheel.getWheelCollider();
        bool bHit = WheelCol.GetGroundHit(out Hit);

        if (bHit)
        {
            float ForwardSlipRatio = Wheel.getForwardSlipRatio();
            float SidewaysSlipRatio = Wheel.getSidewaysSlipRatio();

            return string.Format("{0} RPM:{1,4:0.} S:{2,5:0.00} F:{3,5:0.} FS:{4,5:0.00} SS:{5,5:0.00} FSR:{6,5:0.00} SSR:{7,5:0.00}\n",
                                    Wheel.gameObject.name,
                                    WheelCol.rpm,
                                    Compression,
                                    Hit.force,
                                    Hit.forwardSlip,
                                    Hit.sidewaysSlip,
                                    ForwardSlipRatio,
                                    SidewaysSlipRatio,
                                    WheelCol.sidewaysFriction.stiffness,
                                    WheelCol.forwardFriction.stiffness
                                );
        }
        else
        {
                return string.Format("{0} RPM:{1,4:0.} S:{2,5:0.00}\n",
                                    Wheel.gameObject.name,
                                    WheelCol.rpm,
                                    Compression
                                );
        }
    }

    /// <summary>
    /// Draws per-wheel contact lines only while the wheel touches ground.
    /// </summary>
    void DoWheelGizmos(lwCar_Wheel Wheel)
    {
        WheelHit Hit;
        WheelCollider WheelCol = Wheel.getWheelCollider();
        bool bHit = WheelCol.GetGroundHit(out Hit);
        if (bHit)
        {
            float ForwardSlipRatio = Wheel.getForwardSlipRatio();
            float SidewaysSlipRatio = Wheel.getSidewaysSlipRatio();

            // Suspension extension as a fraction of travel: depth of the contact below the
            // collider, minus the radius, over suspensionDistance. For example a contact 0.45
            // below, radius 0.35 and suspensionDistance 0.2 give 0.5. At or below 0 the line is
            // drawn magenta.
            float compression = (-WheelCol.transform.InverseTransformPoint(Hit.point).y - WheelCol.radius) / WheelCol.suspensionDistance;

            RaycastHit Hit2;
            // When a ray along the wheel's down axis, as long as travel plus radius in world
            // scale, hits something, the lines start at that hit point instead of the collider's
            // contact point.
            if (Physics.Raycast(Wheel.transform.position, -Wheel.transform.up, out Hit2, (WheelCol.suspensionDistance + WheelCol.radius) * Wheel.transform.lossyScale.y))
            {
                Hit.point = Hit2.point;
            }

            // Normal force
            Debug.DrawLine(Hit.point, Hit.point + Wheel.transform.up * (Hit.force / 10000.0f), (compression <= 0.0f) ? Color.magenta : Color.white);

            // Forward friction
            Debug.DrawLine(Hit.point, Hit.point - Wheel.transform.forward * Hit.forwardSlip, GetSlipColor(ForwardSlipRatio));

            // Sideways friction
            Debug.DrawLine(Hit.point, Hit.point - Wheel.transform.right * Hit.sidewaysSlip, GetSlipColor(SidewaysSlipRatio));
            if (Velocity == true)
            {
                Debug.DrawLine(Hit.point, Hit.point + Target.rigidbody.GetPointVelocity(Hit.point), Color.blue);
            }
        }
    }

    /// <summary>
    /// Rebuilds the whole text each call. It is cleared first, so a disabled readout or missing
    /// target leaves it empty rather than stale.
    /// </summary>
    void DoTelemetry()
    {
        m_sDescription = string.Empty;
        
        if( Enabled == false || !Target )
        {
            return;
        }

        // Stay at 0 for an axle without an anti-roll bar.
        float leftExtension = 0.0f;
        float rightExtension = 0.0f;
        float leftExtension2 = 0.0f;
        float rightExtension2 = 0.0f;
        float fStabFront = 0.0f;
        float fStabRear = 0.0f;

        if (Target.AntiRollFront)
        {
            leftExtension = Target.AntiRollFront.getExtensionL();
            rightExtension = Target.AntiRollFront.getExtensionR();
            fStabFront = Target.AntiRollFront.getAntiRollRatio();
        }

        if (Target.AntiRollRear)
        {
            leftExtension2 = Target.AntiRollRear.getExtensionL();
            rightExtension2 = Target.AntiRollRear.getExtensionR();
            fStabRear = Target.AntiRollRear.getAntiRollRatio();
        }

        // The front bar's left/right extensions go with FL/FR and the rear bar's with RL/RR.
        m_sDescription += DoWheelTelemetry(Target.WheelFL, leftExtension);
        m_sDescription += DoWheelTelemetry(Target.WheelFR, rightExtension);
        m_sDescription += DoWheelTelemetry(Target.WheelRL, leftExtension2);
        m_sDescription += DoWheelTelemetry(Target.WheelRR, rightExtension2);

        // Add friction peek/max information
        m_sDescription += string.Format("Friction F: [{0,5:0.000}, {1,5:0.000}] S: [{2,5:0.000}, {3,5:0.000}]\n", 
                                        Target.WheelFL.getForwardPeakSlip(),  Target.WheelFL.getForwardMaxSlip(), 
                                        Target.WheelFL.getSidewaysPeakSlip(), Target.WheelFL.getSidewaysMaxSlip());

        // Drift factors
        m_sDescription += string.Format( "Grip F:{0,4:0.00} R:{1,4:0.00} Stab F:{2,5:0.000} R:{3,5:0.000} Steer L:{4,5:0.0} R:{5,5:0.0}\n", Target.WheelFL.getDriftFactor(), Target.WheelRL.getDriftFactor(), fStabFront, fStabRear, Target.getSteerL(), Target.getSteerR() );

        // Car-relative speed: the velocity projected on the car's forward and right axes.
        float LongSpeed = Vector3.Dot(Target.rigidbody.velocity, Target.transform.forward);
        float LatSpeed = Vector3.Dot(Target.rigidbody.velocity, Target.transform.right);

        // Euler angles come as 0-360, so values above 180 become negative: 350 becomes -10.
        float roll = Target.transform.localEulerAngles.z;
        if( roll > 180.0f ) roll -= 360.0f;
        
        float pitch = Target.transform.localEulerAngles.x;
        if( pitch > 180.0f ) pitch -= 360.0f;
        
        Vector3 AngularVelocity = Target.rigidbody.angularVelocity;
        
        if( Mathf.Abs( AngularVelocity.x ) > m_MaxAngularVelocity.x ) m_MaxAngularVelocity.x = Mathf.Abs( AngularVelocity.x );
        if( Mathf.Abs( AngularVelocity.y ) > m_MaxAngularVelocity.y ) m_MaxAngularVelocity.y = Mathf.Abs( AngularVelocity.y );
        if( Mathf.Abs( AngularVelocity.z ) > m_MaxAngularVelocity.z ) m_MaxAngularVelocity.z = Mathf.Abs( AngularVelocity.z );
        
        // km/h is m/s times 3.6 and mph is m/s times 2.237, so 20 m/s shows as 72.0 km/h and 44.7
        // mph. Inside FixedUpdate, Time.deltaTime returns the fixed step, so going from 20 to 20.2
        // m/s over 0.02 s shows 10 m/s2.
        m_sDescription += string.Format("\nSpeed:{0,6:0.00} m/s {1,5:0.0} km/h {2,5:0.0} mph\n  Abs:{3,6:0.00} m/s Lat:{4,5:0.00} m/s\n  Acc:{5,5:0.00} m/s2 Lat:{6,5:0.00} m/s2\nPitch:{7,6:0.00} Roll:{8,6:0.00}  Max:{9,6:0.00}\n", 
                                        LongSpeed,
                                        LongSpeed * 3.6f,
                                        LongSpeed * 2.237f,
                                        Target.rigidbody.velocity.magnitude,                                        
                                        LatSpeed,
                                        ( LongSpeed - m_LastSpeedMS ) / Time.deltaTime,
                                        ( LatSpeed - m_LastSpeedLatMS ) / Time.deltaTime,
                                        pitch, 
                                        roll,
                                        Target.getMaxRollAngle()
                                        );
       
        m_sDescription += string.Format(" AngV: {0,5:0.00},{2,5:0.00} Max:{3,5:0.00},{5,5:0.00}\n", AngularVelocity.x, AngularVelocity.y, AngularVelocity.z, m_MaxAngularVelocity.x, m_MaxAngularVelocity.y, m_MaxAngularVelocity.z  );

        // Stored only after the text is built; storing earlier would make every acceleration read
        // zero.
        m_LastSpeedMS = LongSpeed;
        m_LastSpeedLatMS = LatSpeed;

        // Steer shows the raw "Steering" input axis, not the steering the car applies.
        m_sDescription += string.Format("\nGear: {0} Accel:{1,5:0.00} Brake:{2,5:0.00} Handbrake:{3,5:0.00} Steer:{4,5:0.00}\nMotorMax:{5,4:0.0} BrakeMax:{6,4:0.0}\n",
                                        Target.getGear(),
                                        Target.getMotor(),
                                        Target.getBrake(),
                                        Target.getHandBrake(),
                                        Input.GetAxis("Steering"),
                                        Target.motorMax,
                                        Target.brakeMax
                                        );

        // When mode 0 is active the mode name is wrapped as "Auto (name) ". Then come ABS/TC/ESP
        // flags, the traction axle, and "Slow-Motion" while timeScale is below 1.
        lwCar_Settings settings = Target.GetComponent<lwCar_Settings>();
        
        if( settings )
        {
            m_sDescription += string.Format("StabMode: {0}{1}{2}\n{3}{4}{5}{6}{7}\n",
                                            ( settings.stabilizerMode == 0 ? "Auto (" : string.Empty ),
                                            settings.getStabilizerModeStr(),
                                            ( settings.stabilizerMode == 0 ? ") " : string.Empty ),
                                            ( settings.abs == true ? "ABS " : string.Empty ),
                                            ( settings.tc == true ? "TC " : string.Empty ),
                                            ( settings.esp == true ? "ESP " : string.Empty ),
                                            ( settings.getTractionAxleStr() + " " ),
                                            ( Time.timeScale < 1.0f ? "Slow-Motion " : string.Empty )
                                            );
        }
    }
    
    /// <summary>
    /// The text updates once per physics step, not once per rendered frame.
    /// </summary>
    void FixedUpdate()
    {
    	DoTelemetry();
    }

    /// <summary>
    /// Overlays a level bar on a friction graph. Slip is clamped to the canvas width, so the bar's
    /// pixel width is floor(slip × ScaleX()). It is green below ratio 1, yellow below 2 and red
    /// otherwise; zero slip draws nothing. At exactly 1 this is yellow while GetSlipColor gives
    /// green.
    /// </summary>
    void DrawCurvePerformance(int x, int y, GUICanvas graph, float slip, float slipRatio)
    {
        slip = Mathf.Abs(slip);
        slipRatio = Mathf.Abs(slipRatio);

        if (slip > 0)
        {
            if (slip > graph.CanvasWidth())
            {
                slip = graph.CanvasWidth();
            }

            GUICanvas bar;

            if (slipRatio < 1.0)
            {
                bar = m_graphBar0;
            }
            else if (slipRatio < 2.0)
            {
                bar = m_graphBar1;
            }
            else
            {
                bar = m_graphBar2;
            }

            bar.GUIStretchDraw(x, y, Mathf.FloorToInt(slip * graph.ScaleX()), Mathf.FloorToInt(graph.PixelsHeight()));
        }
    }

    /// <summary>
    /// The sideways graph sits 1.1 forward-graph heights below, leaving a 10% gap. Bars are drawn
    /// after both graphs so they stay on top.
    /// </summary>
    void DrawWheelCurves(int x, int y, GUICanvas forwardCurve, GUICanvas sidewaysCurve, lwCar_Wheel Wheel)
    {
        forwardCurve.GUIDraw(x, y);
        sidewaysCurve.GUIDraw(x, Mathf.FloorToInt(y + forwardCurve.PixelsHeight() * 1.1f));

        WheelHit Hit;
        WheelCollider WheelCol = Wheel.getWheelCollider();
        bool bHit = WheelCol.GetGroundHit(out Hit);

        if (bHit)
        {
            // Performance indicators 
            DrawCurvePerformance(x, y, forwardCurve, Hit.forwardSlip, Wheel.getForwardSlipRatio());
            DrawCurvePerformance(x, Mathf.FloorToInt(y + forwardCurve.PixelsHeight() * 1.1f), sidewaysCurve, Hit.sidewaysSlip, Wheel.getSidewaysSlipRatio());
        }
    }

    /// <summary>
    /// Tile choice by |ratio|: above 0.75 red, above 0.5 yellow, else green, so 0.6 is yellow. Bar
    /// width is |travel| × ScaleX() across the graph.
    /// </summary>
    void DrawStabBarCurve(int x, int y, GUICanvas graph, lwCar_AntiRollBar Bar)
    {
        GUICanvas barPerformance = m_graphBar0;

        float Ratio = Mathf.Abs(Bar.getAntiRollRatio());
        float Travel = Mathf.Abs(Bar.getAntiRollTravel());

        if(Ratio > 0.75)
        {
            barPerformance = m_graphBar2;
        }
        else if(Ratio > 0.5)
        {
            barPerformance = m_graphBar1;
        }

        graph.GUIDraw(x, y);
        barPerformance.GUIStretchDraw(x, y, Mathf.FloorToInt(Travel * graph.ScaleX()), Mathf.FloorToInt(graph.PixelsHeight()));
    }

    /// <summary>
    /// Two half-width vertical bars rising from the graph bottom: travel on the left, force on the
    /// right. Travel is 1 minus extension, and it turns red at 1 or more. Force is contact force
    /// over spring rate, and it turns yellow at 1 or more. Both are clamped to 0..1 before sizing,
    /// so with height 64 and travel 0.25 the bar starts 48 pixels down and is 16 tall. Nothing is
    /// drawn when the wheel is airborne.
    /// </summary>
    void DrawSuspensionPerformance(int x, int y, GUICanvas graph, WheelCollider WheelCol, float travel)
    {
        GUICanvas barTravel, barForce;
        WheelHit Hit;
        bool bHit = WheelCol.GetGroundHit(out Hit);
        travel = 1 - travel;
        float force = Hit.force / WheelCol.suspensionSpring.spring;

        if (bHit)
        {
            if (travel >= 1.0)
            {
                barTravel = m_graphBar2;
            }
            else
            {
                barTravel = m_graphBar0;
            }

            if (force >= 1.0)
            {
                barForce = m_graphBar1;
            }
            else
            {
                barForce = m_graphBar0;
            }

            travel = Mathf.Clamp01(travel);
            force = Mathf.Clamp01(force);

            barTravel.GUIStretchDraw(x, Mathf.FloorToInt(y + (1 - travel) * graph.PixelsHeight()), Mathf.FloorToInt(0.5f * graph.ScaleX()), Mathf.FloorToInt(travel * graph.PixelsHeight()));
            barForce.GUIStretchDraw(Mathf.FloorToInt(x + 0.5f * graph.ScaleX()), Mathf.FloorToInt(y + (1 - force) * graph.PixelsHeight()), Mathf.FloorToInt(0.5f * graph.ScaleX()), Mathf.FloorToInt(force * graph.PixelsHeight()));
        }
    }

    /// <summary>
    /// Left and right wheels of one bar, their graphs placed side by side with a 4-pixel gap.
    /// </summary>
    void DrawSuspension(int x, int y, lwCar_AntiRollBar Bar)
    {
        m_graphSpring.GUIDraw(x, y);
        m_graphSpring.GUIDraw(Mathf.FloorToInt(x + m_graphSpring.PixelsWidth() + 4.0f), y);

        DrawSuspensionPerformance(x, y, m_graphSpring, Bar.WheelL, Bar.getExtensionL());
        DrawSuspensionPerformance(Mathf.FloorToInt(x + m_graphSpring.PixelsWidth() + 4.0f), y, m_graphSpring, Bar.WheelR, Bar.getExtensionR());
    }
}
