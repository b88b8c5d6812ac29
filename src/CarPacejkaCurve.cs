using UnityEngine;

/// <summary>
/// Resembles an AnimationCurve but uses floating point arrays instead of KeyFrames which
/// improves performance and, most importantly, allows iterative calculation without GC pressure.
///
/// Offers some functions to generate typical tire curves.
/// </summary>
[System.Serializable]
public class CarPacejkaCurve
{

    // Special float value to avoid division by zero.
    [System.NonSerialized]
    private static float NONZERO = 0.00001f;

    float[] m_Values;   // curve data samples
    float[] m_Inverse;  // y->x inverted curve data samples
    float m_resolution; // normalized delta x

    int m_type;  // 0=longitudinal curve, 1=latral curve

    private Vector2 m_Peak;
    private Vector2 m_Limit;
    private float m_static;

    /// <summary>
    /// Builds a longitudinal curve by sampling <see cref="EvaluatePacejka94Longitudinal"/>.
    /// </summary>
    /// <param name="load">Load / wheel weight in newtons</param>
    /// <param name="b">Longitudinal curve parameters</param>
    /// <param name="slipScale">Slip scale, clamped to 0.1..2</param>
    /// <param name="resolution">Sample step, clamped to 0.001..0.1</param>
    public CarPacejkaCurve( float load, float[] b, float slipScale, float resolution )
    {
        // Longitudinal formulas take slip as a percentage, so the factor 25 maps slip ratio into
        // sample space; e.g. slipScale 1 gives x = 0.25 at slip ratio 0.01.
        slipScale = Mathf.Clamp( slipScale, 0.1f, 2f ) * 25f;
        resolution = Mathf.Clamp( resolution, 0.001f, 0.1f );

        // sampled range depends on the shape factor
        float range = Mathf.Max( Mathf.Abs( Mathf.Max( b[0], NONZERO ) * 0.5f ), 0.3f );
        // With b[0] = 1.5 the range is 0.75; at slipScale 1 and resolution 0.01 that is ceil(0.75
        // * 25 / 0.01) = 1875 samples.
        int count = Mathf.CeilToInt( range * slipScale / resolution );

        m_Values = new float[ count ];

        bool staticFound = false;
        bool peakFound = false;

        for (int i = 0; i < count; ++i)
        {
            float x = i * resolution;
            float slip = x / slipScale;
            float force = EvaluatePacejka94Longitudinal( slip, load, 1f, 1f, b );

            // Force is kept within 0..x, so the stored curve never rises above the identity line
            // and is never negative.
            m_Values[ i ] = Mathf.Clamp( force, 0, x );

            // static grip ends where force first drops below x
            if (!staticFound && i > 0 && !(force >= x))
            {
                staticFound = true;
                m_static = (i - 1) * resolution;
            }

            // peak is the last sample before the curve starts to fall
            if (!peakFound && i > 0 && !(m_Values[ i - 1 ] <= m_Values[ i ]))
            {
                peakFound = true;
                m_Peak = new Vector2( (i - 1) * resolution, m_Values[ i - 1 ] );
            }
        }

        // The last sample is the upper bound of the table; Evaluate returns its value for any
        // larger x.
        m_Limit = new Vector2( (count - 1) * resolution, m_Values[ count - 1 ] );

        // A curve that never falls has its peak at the last sample, and static grip then falls
        // back to the peak x.
        if (!peakFound) m_Peak = m_Limit;
        if (!staticFound) m_static = m_Peak.x;

        m_resolution = resolution;
        m_type = 0;

        // Must run after m_Peak and m_resolution are set, because the inverse table is sized and
        // bounded by the peak.
        CalculateInverseCurve();
    }

    /// <summary>
    /// Builds a lateral curve by sampling <see cref="EvaluatePacejka94Lateral"/>.
    /// </summary>
    /// <param name="load">Load / wheel weight in newtons</param>
    /// <param name="camber">camber angle in radians</param>
    /// <param name="a">Lateral curve parameters</param>
    /// <param name="slipScale">Slip scale, clamped to 0.1..2</param>
    /// <param name="resolution">Sample step, clamped to 0.001..0.1</param>
    public CarPacejkaCurve( float load, float camber, float[] a, float slipScale, float resolution )
    {
        // Lateral formulas take slip angle in degrees, so scaling by Rad2Deg keeps x in degree
        // units times slipScale.
        slipScale = Mathf.Clamp( slipScale, 0.1f, 2f ) * Mathf.Rad2Deg;
        resolution = Mathf.Clamp( resolution, 0.001f, 0.1f );

        // sample up to a quarter of PI slip angle
        int count = Mathf.CeilToInt( Mathf.PI * 0.25f * slipScale / resolution );

        m_Values = new float[ count ];

        bool staticFound = false;
        bool peakFound = false;

        for (int i = 0; i < count; ++i)
        {
            float x = i * resolution;
            float slip = x / slipScale;
            float force = EvaluatePacejka94Lateral( slip, load, camber, 1f, 1f, a );

            m_Values[ i ] = Mathf.Clamp( force, 0, x );

            // static grip ends where force first drops below x
            if (!staticFound && i > 0 && !(force >= x))
            {
                staticFound = true;
                m_static = (i - 1) * resolution;
            }

            // peak is the last sample before the curve starts to fall
            if (!peakFound && i > 0 && !(m_Values[ i - 1 ] <= m_Values[ i ]))
            {
                peakFound = true;
                m_Peak = new Vector2( (i - 1) * resolution, m_Values[ i - 1 ] );
            }
        }

        m_Limit = new Vector2( (count - 1) * resolution, m_Values[ count - 1 ] );

        if (!peakFound) m_Peak = m_Limit;
        if (!staticFound) m_static = m_Peak.x;

        m_resolution = resolution;
        m_type = 1;

        CalculateInverseCurve();
    }

    /// <summary>
    /// Returns curve type (0=longitudinal curve, 1=lateral curve)
    /// </summary>
    public virtual int Type() { return m_type; }

    /// <summary>
    /// Returns static grip delta x where <see cref="Evaluate(float)"/> is not approximately x.
    /// </summary>
    public virtual float Static() { return m_static; }

    /// <summary>
    /// Returns peak (maximum grip) force sample ( delta x, delta y ).
    /// </summary>
    public virtual Vector2 Peak() { return m_Peak; }

    /// <summary>
    /// Returns last (maximum delta x) force sample ( delta x, delta y ).
    /// </summary>
    public virtual Vector2 Limit() { return m_Limit; }

    /// <summary>
    /// Calculates curve normalized force (Y) for normalized grip amount (X)
    /// </summary>
    public virtual float Evaluate( float x )
    {
        // Zero and negative grip amounts always give zero force; the curve is one-sided.
        if (x <= 0) return 0;

        // calculate sample id
        int id = (int)(x / m_resolution);

        // we have a sample
        if (id < m_Values.Length - 1)
        {
            // get sample position
            float X0 = id * m_resolution;
            float X1 = (id + 1) * m_resolution;

            // get sample values
            float Y0 = m_Values[id + 0];
            float Y1 = m_Values[id + 1];

            // lerp samples
            return (Y0 + (x - X0) * (Y1 - Y0) / m_resolution);
        }
        // cap to last sample
        else return m_Values[m_Values.Length - 1];
    }

    /// <summary>
    /// Calculates normalized force for grip amount 'x' scaled by coefficient 'r'.
    /// 
    /// 's' is clamped between static grip and peak force. Up to 's*r' the input is returned unchanged,
    /// at or past the peak the curve force is scaled by 'r'. In between, slip is shifted by the distance
    /// between the inverse of 's' and 's*r' so grip is not lost when 'r' reduces force.
    /// The result never exceeds 'x'.
    /// </summary>
    public virtual float Evaluate( float x, float s, float r )
    {
        // Keep s between static grip and peak force.
        s = Mathf.Clamp( s, m_static, m_Peak.y );

        // Get Peak (top of curve) x.
        float px = m_Peak.x;

        // Calculate s*r
        float sr = s * r;

        // This part calculates and applies tyre curve shift not to drop grip when there is reduction.
        if (!(x > sr)) return x;

        // Apply normal slip force when we're past peak
        if (!(x < px)) return Mathf.Min( Evaluate( x ) * r, x );
        else
        {
            // Calculate inverse of s and see how far is it from sr, this is 
            // the amount that will be added to calculate the new slip.
            float ex = EvaluateInverse( s ) - sr;

            // This part adds increment to slip.
            float exs = ex * Mathf.InverseLerp( px, sr, x );

            // Scale force by r and limit it to not exceed x.
            return Mathf.Min( Evaluate( x + exs ) * r, x );
        }
    }


    private static int FindCrossValue( float[] Y, float y, int idx, int maxIdx )
    {
        while (idx < maxIdx && Y[idx] <= y) idx++;

        return idx;
    }


    private void CalculateInverseCurve()
    {
        // One inverse entry per resolution step of force up to the peak force; a zero peak force
        // gives an empty table.
        int Ysize = Mathf.CeilToInt( m_Peak.y / m_resolution );
        // Searching stops at the peak sample, so only the rising part of the curve is inverted and
        // every entry is within 0..peak x.
        int Xsize = Mathf.RoundToInt( m_Peak.x / m_resolution );
        int lastIndex = 0;

        m_Inverse = new float[ Ysize ];

        // Convert y to x (invert)
        for (int i = 0; i < Ysize; ++i)
        {
            float y = i * m_resolution;
            // Each y is larger than the last, so the search resumes from the previous crossing
            // rather than from zero.
            lastIndex = FindCrossValue( m_Values, y, lastIndex, Xsize );

            // interpolate value
            float X0 = (lastIndex - 1) * m_resolution;
            float X1 = (lastIndex + 0) * m_resolution;
            float Y0 = m_Values[lastIndex - 1];
            float Y1 = m_Values[lastIndex - 0];
            float x = X0 + (y-Y0) * (X1 - X0) / (Y1 - Y0);
            m_Inverse[ i ] = x;
        }
    }

    private float EvaluateInverse( float y )
    {
        // Non-positive or NaN force maps to zero slip.
        if (!(y > 0)) return 0;

        // get value id
        int id = Mathf.FloorToInt( y / m_resolution );

        if (id < m_Inverse.Length - 1)
        {
            // get sample position
            float X0 = id * m_resolution;
            float X1 = (id + 1) * m_resolution;

            // get sample values
            float Y0 = m_Inverse[ id + 0 ];
            float Y1 = m_Inverse[ id + 1 ];

            // lerp samples
            return (Y0 + (y-X0) * (Y1 - Y0) / m_resolution);
        }
        // cap to peak
        else return m_Peak.x;
    }
    /// <summary>
    /// Evaluates a longitudinal Pacejka slip/grip curve using parameters in array b[]
    /// 
    /// Note, load is remapped to tonnes instead of newtons inside the formula.
    /// The result is divided by 'load'.
    /// </summary>
    /// <param name="slip">slip ration to evaluate force for</param>
    /// <param name="load">Load / wheel weight in newtons</param>
    /// <param name="DLON">force modifier / load sensitivity coefficient</param>
    /// <param name="BCDLON">stiffness factor modifier</param>
    /// <param name="b">Array with at least 14 longitudinal curve parameters</param>
    /// <returns>normalized longitudinal grip force</returns>
    public static float EvaluatePacejka94Longitudinal( float slip, float load, float DLON, float BCDLON, float[] b )
    {
        // Loads of 1 N or less, and NaN loads, are treated as 1 N so the division at the end stays
        // finite.
        if (!(load > 1)) load = 1;

        // Newtons to kilonewtons; e.g. 4000 N gives dfz 4 and dfz2 16.
        float dfz = load * 0.001f;
        float dfz2 = dfz * dfz;

        float b0 = Mathf.Max( b[0], NONZERO );

        float d = (b[1] * dfz2 + b[2] * dfz) * DLON;

        // This is to not have d become zero (causes division by zero)
        if (Mathf.Approximately( d, 0 )) d = NONZERO * Mathf.Sign( d );

        // BCD = (b3 dFz^2 + b4 dFz) * Exp(-b5 dFz)
        float bcd = (b[3] * dfz2 + b[4] * dfz) * Mathf.Exp( -b[5] * dfz ) * BCDLON;
        // Stiffness divided by shape times peak gives the B factor; b0 and d are both kept
        // nonzero for this division.
        float mux = bcd / (b0 * d);

        // sh: horizontal shift, sv: vertical shift
        float sh = b[9] * dfz + b[10];
        float sv = b[11] * dfz + b[12];

        // Shift x (slip percentage) by sh
        float sx = slip * 100 + sh;

        // Curvature factor
        float e = (b[6] * dfz2 + b[7] * dfz + b[8]) * (1 - b[13] * Mathf.Sign( sx ));
        // and finally remap
        float bx = mux * sx;
        float bxCurved = bx - e * (bx - Mathf.Atan( bx ));
        float Fx = d * Mathf.Sin( b0 * Mathf.Atan( bxCurved ) ) + sv;

        return Fx / load;
    }

    /// <summary>
    /// Evaluates a lateral Pacejka slip/grip curve using parameters in array a[]
    /// 
    /// Note, load is remapped to tonnes instead of newtons inside the formula.
    /// </summary>
    /// <param name="slip">slip ration to evaluate force for</param>
    /// <param name="load">Load / wheel weight in newtons</param>
    /// <param name="camber">camber angle in radians</param>
    /// <param name="DLAT">force modifier / load sensitivity coefficient</param>
    /// <param name="BCDLAT">stiffness factor modifier</param>
    /// <param name="a">Array with at least 18 lateral curve parameters</param>
    /// <returns>Normalized lateral grip force</returns>
    public static float EvaluatePacejka94Lateral( float slip, float load, float camber, float DLAT, float BCDLAT, float[] a )
    {
        if (!(load > 1)) load = 1;

        // Newtons to kilonewtons, the load unit the lateral coefficients expect.
        float dfz = load * 0.001f;

        // A -> [0]
        float a0 = Mathf.Max( a[0], NONZERO );

        // D = (a1 dFz + a2) * (1 - a15 camber^2) * dFz
        float d = (a[1] * dfz + a[2]) * (1 - a[15] * camber * camber) * dfz * DLAT;

        // This is to not have D become zero (causes division by zero)
        if (Mathf.Approximately( d, 0 )) d = NONZERO * Mathf.Sign( d );

        // BCD -> [3], [4], [5]
        float bcd = a[3] * Mathf.Sin( Mathf.Atan( dfz / a[4] ) * 2 ) * (1 - a[5] * Mathf.Abs( camber )) * BCDLAT;

        float muy = bcd / (a0 * d);

        float sh = a[8] * dfz + a[9] + a[10] * camber;
        float sv = a[11] * dfz + a[12] + (a[13] * dfz * dfz + a[14] * dfz) * camber;

        // Slip angle in degrees, shifted horizontally
        float sy = slip * Mathf.Rad2Deg + sh;

        // Curvature factor
        float e = (a[6] * dfz + a[7]) * (1f - (a[16] * camber + a[17]) * Mathf.Sign(sy));
        float by = muy * sy;
        float byCurved = by - e * (by - Mathf.Atan( by ));
        float Fy = d * Mathf.Sin( a0 * Mathf.Atan( byCurved ) ) + sv;

        // Calculate to 0..1 force curve
        return Fy / load;
    }

    /// <summary>
    /// Evaluates a longitudinal Pacejka89 slip/grip curve using parameters in array b[]
    /// 
    /// Note, load is remapped to tonnes instead of newtons inside the formula.
    /// </summary>
    /// <param name="slip">slip ration to evaluate force for</param>
    /// <param name="load">Load / wheel weight in newtons</param>
    /// <param name="b">Array with at least 13 longitudinal curve parameters</param>
    /// <returns>Normalized longitudinal grip force</returns>
    public static float EvaluatePacejka89Longitudinal( float slip, float load, float[] b )
    {
        // Loads of 1 N or less are treated as 1 N.
        if (!(load > 1)) load = 1;

        // Load is converted to kN here, so the final division multiplies it back to newtons.
        load *= 0.001f;

        float load2 = load * load;

        // Use B and D to calculate mux, B * D
        float b0 = Mathf.Max( b[0], NONZERO );
        float b1 = b[1] * load + b[2];
        float d = b1 * load;
        float bcd = (b[3] * load2 + b[4] * load) * Mathf.Exp( -b[5] * load );
        float mux = bcd / (b0 * d);

        // Curvature factor
        float e = b[6] * load2 + b[7] * load + b[8];

        // <Sh> Curve horisontal shift
        float shift = b[9] * load + b[10];

        // <Sv> Curve vertical shift
        float vshift = b[11] * load + b[12];
        float sx = slip * 100 + shift;
        float fx = d * Mathf.Sin( b0 * Mathf.Atan( mux * (1 - e) * sx + e * Mathf.Atan( mux * sx ) ) ) + vshift;

        // Multiplying by 1000 restores newtons, so the result is force per newton of load.
        return fx / (load * 1000);
    }

    /// <summary>
    /// Evaluates a lateral Pacejka89 slip/grip curve using parameters in array a[]
    /// 
    /// Note, load is remapped to tonnes instead of newtons inside the formula.
    /// </summary>
    /// <param name="slip">slip ratio to evaluate force for</param>
    /// <param name="load">Load / wheel weight in newtons</param>
    /// <param name="camber">camber angle in radians</param>
    /// <param name="a">Array with at least 15 lateral curve parameters</param>
    /// <returns>Normalized lateral grip force</returns>
    public static float EvaluatePacejka89Lateral( float slip, float load, float camber, float[] a )
    {
        // Loads of 1 N or less are treated as 1 N.
        if (!(load > 1)) load = 1;

        load *= 0.001f;

        // Use B and D to calculate mux, B * D
        float a0 = Mathf.Max( a[0], NONZERO );
        float a1 = a[1] * load + a[2];
        float d = a1 * load;

        // Curvature factor
        float e = a[6] * load + a[7];
        float bcd = a[3] * Mathf.Sin( 2 * Mathf.Atan( load / a[4] ) ) * (1 - a[5] * Mathf.Abs( camber ));
        float mux = bcd / (a0 * d);

        // <Sh> Curve horizonal shift
        // a8 * camber + (a9 * load + a10)
        float shift = a[8] * camber + a[9] * load + a[10];

        // <Sv> Curve vertical shift
        // (a11 * load + a12) * camber * load + a13 * load + a14
        float vshift = (a[11] * load + a[12]) * camber * load + a[13] * load + a[14];

        float sy = slip * Mathf.Rad2Deg + shift;
        float fy = d * Mathf.Sin( a0 * Mathf.Atan( mux * (1 - e) * sy + e * Mathf.Atan( mux * sy ) ) ) + vshift;

        // Same normalization as the longitudinal version: force divided by the original load in
        // newtons.
        return fy / (load * 1000f);
    }

}
