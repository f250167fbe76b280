/*
 * Maps between camera pan/tilt angles and pixel positions on a displayed camera image, with every
 * angle in hundredths of a degree. The constructor fixes the image size and the camera's pan,
 * tilt, rotate and zoom limits. SetCamParam then has to supply the current pose, while SetFlip and
 * SetClickXY set the flip state and the clicked pixel. ConvertDegToPixels projects a direction
 * onto the image using fixed-point trigonometry. ConvertPixelsToDeg inverts this by search: it
 * rotates the camera direction by trial offsets with quaternions, projects each trial through
 * ConvertDegToPixels, and keeps the one landing nearest the click for GetAnglePan and GetAngleTilt
 * to read.
 */
using System;
using System.Windows;

namespace Viewer {
    public class PTOnScreen{

	    /// <summary>
	    /// 100 steps per degree; multiplied by 360 it gives 36000, the full circle that seeds the
	    /// pan-distance bound and sets the pass count in ConvertPixelsToDeg.
	    /// </summary>
	    private const int RESOLUTION_PER_DEGREE = 100;

	    private const int DELTA_CCD_Y			= 0;
	    private const int DELTA_CCD_Z			= 0;
	    private const int TILT_REVISION		    = 0;
	
	    /// <summary>
	    /// Scale of the tangents handed to ATan100000; ConvertPixelsToDeg also compares tilt limits
	    /// against it, where 10000 reads as 100 degrees.
	    /// </summary>
	    private const int TAN_VALUE_PRECISION           = 10000;
	    private const int ATAN_VALUE_PRECISION          = 1000;

	    /// <summary>
	    /// Factors that the string overload of SetCamParam stores in cam_is; they multiply pixel
	    /// offsets in ConvertDegToPixels.
	    /// </summary>
	    private const double MAG_ISON1 = 1.2;
	    private const double MAG_ISON2 = 2.0;
	
	    //*** Display Parameters ***
	    private int img_width;
	    private int img_height;

	    /// <summary>
	    /// Integer half of the image size; projected offsets are measured from this point.
	    /// </summary>
	    private int img_center_x;
	    private int img_center_y;

	    /// <summary>
	    /// Clicked pixel, which starts at the center; ConvertPixelsToDeg aims its search at this
	    /// point.
	    /// </summary>
	    private int click_x;
	    private int click_y;
        private bool img_flip;
        /// <summary>
        /// Result of ConvertPixelsToDeg, read back through GetAnglePan and GetAngleTilt.
        /// </summary>
        private int angle_pan;
	    private int angle_tilt;

	    //*** Camera Status ***
	    private int cam_pan;
	    /// <summary>
	    /// Together with cam_pan, these hold the pose from SetCamParam, always inside the
	    /// constructor limits; cam_zoom acts as the angle that img_width pixels span in
	    /// ConvertDegToPixels.
	    /// </summary>
	    private int cam_tilt;
	    private int cam_zoom;
	    private int cam_rotate;
	
	    private int min_cam_pan;
	    private int max_cam_pan;
	    private int min_cam_tilt;
	    private int max_cam_tilt;
	    private int min_cam_rotate;
	    private int max_cam_rotate;

	    private int min_cam_zoom;
	    private int max_cam_zoom;
	    private int cam_wide_max;
	    
	    /// <summary>
	    /// Direction cosine, scaled by 10000, at or below which ConvertDegToPixels rejects a
	    /// direction when err_check is set.
	    /// </summary>
	    private	int dx_limit;
	    /// <summary>
	    /// Pixel-offset multiplier: 1, MAG_ISON1 or MAG_ISON2.
	    /// </summary>
	    private double cam_is;

	

	    /*
	    * Fixed-Function for Pan/Tilt Protocol Calculation
	    */

	    private int Sin10000(int deg100)
	    {
		    // Sine of an angle given in hundredths of a degree, scaled by 10000 and truncated
		    // toward zero; 9000 gives 10000.
		    return (int)(Math.Sin(deg100*Math.PI/18000)*10000);
	    }

	    private int Cos10000(int deg100)
	    {
		    // Cosine with the same scaling; 3000 (30 degrees) gives 8660.
		    return (int)(Math.Cos(deg100*Math.PI/18000)*10000);
	    }

	    private int ATan100000(int val10000)
	    {
		    // Takes a tangent scaled by 10000 and returns its arctangent in thousandths of a
		    // degree; 10000 (tangent 1) gives roughly 45000.
		    return (int) (Math.Atan((double)(val10000/10000.0)) * 180000 /Math.PI);
	    }


        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="imgSize"></param>
	    public PTOnScreen(Size imgSize, int minPan, int maxPan, int minTilt, int maxTilt, int minRotate, int maxRotate, int minZoom, int maxZoom){
            this.img_width = (int)imgSize.Width;
            this.img_height = (int)imgSize.Height;

		    img_center_x = img_width / 2;
		    img_center_y = img_height / 2;

		    click_x = img_center_x;
		    click_y = img_center_y;
		    img_flip=false;
		
		    min_cam_pan=minPan;
		    max_cam_pan=maxPan;
		    min_cam_tilt=minTilt;
		    max_cam_tilt=maxTilt;
		    min_cam_rotate=minRotate;
		    max_cam_rotate=maxRotate;
		    min_cam_zoom=minZoom;
		    max_cam_zoom=maxZoom;

		    // Half the largest zoom, used as the widest off-axis angle.
		    cam_wide_max=max_cam_zoom / 2;
            
		    int sin_dist=Cos10000(cam_wide_max);
		    int cos_dist=Sin10000(cam_wide_max);

		    // Sin10000(0) is 0, so the cos_dist term below drops out.
		    int sin_pan=Cos10000(0);
		    int cos_pan=Sin10000(0);

	        int cos_tilt=Cos10000(cam_wide_max);

		    // This reduces to about cos squared of cam_wide_max times 10000. A max zoom of 6000
		    // gives cam_wide_max 3000 and Cos10000 8660, so dx_limit = 8660*10000*8660/10^8 =
		    // 7499.
		    dx_limit = (int)(((double)sin_dist*sin_pan*cos_tilt + (double)cos_dist*cos_pan*10000.0)/100000000);

	    }

	    /**
	    * Get current camera's pan angle.
	    * @return pan angle in current camera status. No pan if none.
	    */
	    public int GetAnglePan(){
		    // Shifts angle_pan by a full turn (36000) when that brings it closer to the allowed
		    // range, then clamps on the wrapped side. Otherwise the value comes back unchanged,
		    // even when it lies outside the range. With limits 0..35900, an input of -500 is 500
		    // below the minimum against -400 past the maximum, so it wraps to 35500.
		    int pan = angle_pan;
		
		    if(pan < min_cam_pan){
			    if(min_cam_pan-pan > pan+36000-max_cam_pan){
				    pan = pan+36000;
				    if(pan > max_cam_pan){
					    pan=max_cam_pan;
				    }
			    }
		    }
		    else if(pan > max_cam_pan){
			    if(pan-max_cam_pan > min_cam_pan-(pan-36000)){
				    pan -= 36000;
				    if(pan<min_cam_pan){
					    pan = min_cam_pan;
				    }
			    }
		    }
		    		
		    return pan;
	    }

	    /**
	    * Get current camera's tilt angle.
	    * @return tilt angle in current camera status. No pan if none.
	    */
	    public int GetAngleTilt(){
		    // Same shift-and-clamp as GetAnglePan, applied to angle_tilt with the tilt limits.
		    int tilt = angle_tilt;
		    
		    if(tilt < min_cam_tilt){
			    if(min_cam_tilt-tilt > tilt+36000-max_cam_tilt){
				    tilt = tilt+36000;
				    if(tilt > max_cam_tilt){
					    tilt=max_cam_tilt;
				    }
			    }
		    }
		    else if(tilt > max_cam_tilt){
			    if(tilt-max_cam_tilt > min_cam_tilt-(tilt-36000)){
				    tilt -= 36000;
				    if(tilt<min_cam_tilt){
					    tilt = min_cam_tilt;
				    }
			    }
		    }
		

		    return tilt;
	    }

        /// <summary>
        /// set camera's parameters
        /// </summary>
        /// <param name="pan"></param>
        /// <param name="tilt"></param>
        /// <param name="zoom"></param>
        /// <param name="rotate"></param>
        /// <returns></returns>
	    public bool SetCamParam(int pan, int tilt, int zoom, int rotate){

		    // The result is true whether or not any value was limited, so callers cannot learn
		    // from it that clamping happened.
		    int p, t, z, r;

		    p=pan;
		    t=tilt;
		    z=zoom;
		    r=rotate;

		    // Pan/Tilt/Zoom/Rotate のチェック
		    if(p < min_cam_pan){
			    p=min_cam_pan;
		    }
		    else if(p > max_cam_pan){
			    p=max_cam_pan;
		    }
		    
		    if(t < min_cam_tilt){
			    t=min_cam_tilt;
		    }
		    else if(t > max_cam_tilt){
			    t=max_cam_tilt;
		    }

		    if(z < min_cam_zoom){
			    z=min_cam_zoom;
		    }
		    else if(z > max_cam_zoom){
			    z=max_cam_zoom;
		    }
		
		    if(r < min_cam_rotate){
			    r=min_cam_rotate;
		    }
		    else if(r > max_cam_rotate){
			    r= max_cam_rotate;
		    }

		    // Values are clamped to the constructor limits before they are stored; cam_is is reset
		    // to 1.
		    cam_pan = p;
		    cam_tilt = t;
		    cam_zoom = z;
		    cam_rotate = r;
		    cam_is = 1;
		    return true;
	    }

        /// <summary>
        /// Applies the same clamping as the four-argument overload, then picks cam_is from isType:
        /// "on1" gives 1.2, "on2" gives 2.0, and anything else, null included, gives 1.
        /// </summary>
        public bool SetCamParam(int pan, int tilt, int zoom, int rotate, string isType)
        {

            int p, t, z, r;

            p = pan;
            t = tilt;
            z = zoom;
            r = rotate;

            // Pan/Tilt/Zoom/Rotate のチェック
            if (p < min_cam_pan)
            {
                p = min_cam_pan;
            }
            else if (p > max_cam_pan)
            {
                p = max_cam_pan;
            }

            if (t < min_cam_tilt)
            {
                t = min_cam_tilt;
            }
            else if (t > max_cam_tilt)
            {
                t = max_cam_tilt;
            }

            if (z < min_cam_zoom)
            {
                z = min_cam_zoom;
            }
            else if (z > max_cam_zoom)
            {
                z = max_cam_zoom;
            }

            if (r < min_cam_rotate)
            {
                r = min_cam_rotate;
            }
            else if (r > max_cam_rotate)
            {
                r = max_cam_rotate;
            }

            cam_pan = p;
            cam_tilt = t;
            cam_zoom = z;
            cam_rotate = r;

            switch (isType)
            { 
                case "on1":
                    cam_is = MAG_ISON1;
                    break;
                case "on2":
                    cam_is = MAG_ISON2;
                    break;
                default:
                    cam_is = 1;
                    break;
            }
            return true;
        }

        /// <summary>
        /// set image flip
        /// </summary>
        /// <param name="flip"></param>
        /// <returns></returns>
	    public bool SetFlip(bool flip){
		    img_flip=flip;
		    return true;
	    }

        /// <summary>
        /// set clicked position on the image
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
	    public bool SetClickXY(int x, int y){
		    // A point outside 0..width-1 or 0..height-1 is refused and leaves the previous click
		    // in place.
		    if(x<0 || y<0 || x>=img_width || y>=img_height){
			    return false;
		    }
		    click_x = x;
		    click_y = y;
		    return true;
	    }

        /// <summary>
        /// convert angle to xy for image
        /// </summary>
        /// <param name="apan"></param>
        /// <param name="atilt"></param>
        /// <param name="click_x_ptr"></param>
        /// <param name="click_y_ptr"></param>
        /// <param name="err_check"></param>
        /// <returns></returns>
	    public bool ConvertDegToPixels(int apan, int atilt, ref int click_x_ptr, ref int click_y_ptr, bool err_check){
		    // Horizon

            int cos_tilt = Cos10000(cam_tilt);
            int sin_tilt = Sin10000(cam_tilt);
    		
		    // Pan relative to the camera. C# % keeps the sign, so the result lies in
		    // -35999..35999, which periodic sine and cosine accept unchanged.
		    int pan=(apan - cam_pan) %36000 ;

		    int sin_pan=Sin10000(pan);
    		
		    int cos_pan=Cos10000(pan);

		    // Vertical
		    int cos_in=Cos10000(atilt);
		    int sin_in=Sin10000(atilt);

		    // Cosine of the angle between the target direction and the camera axis, scaled by
		    // 10000: the products reach 10^12 and are divided by 10^8. A value of 10000 means
		    // straight ahead and a negative value means behind.
		    int sin_dist=(int) (((double)cos_in*cos_tilt*cos_pan + (double)sin_in*sin_tilt*10000.0) / 100000000);
		    
		    // With err_check set, directions no nearer the axis than dx_limit allows are rejected,
		    // which keeps the search to points near the view.
		    if(err_check && sin_dist <= dx_limit){
			    return false;
		    }
		    
		    // cos_dist and guidtop are the target's sideways and upward components in the camera
		    // frame, scaled by 10000.
		    int cos_dist=(int) ((double)sin_pan*cos_in / 10000.0);
		    int guidtop=(int) (((double)sin_in*cos_tilt*10000.0 - (double)cos_in*sin_tilt*cos_pan)/100000000);
		    
		    // Without err_check, a point behind the camera is mirrored forward; zero would divide
		    // by zero below, so it fails instead.
		    if(sin_dist < 0){
			    sin_dist = -sin_dist;
		    }
		    else if(sin_dist == 0){
                return false;
		    }

		    // Angular offsets from the axis in thousandths of a degree; the integer division
		    // truncates the scaled tangent first.
		    int theta1=ATan100000(guidtop *TAN_VALUE_PRECISION / sin_dist );
		    int theta2=ATan100000(cos_dist * TAN_VALUE_PRECISION / sin_dist );
    		
		    double dx, dy;
		    // Linear angle-to-pixel scale: img_width pixels per cam_zoom angle, where cam_zoom*10
		    // converts zoom to thousandths. Width 640, zoom 6000 and theta2 15000 give
		    // 15000*640/60000 = 160 pixels, then times cam_is.
		    dy = (int) (((double)theta2) * img_width * cam_is/(cam_zoom*10));
		    dx = (int) (((double)theta1) * img_width * cam_is/(cam_zoom*10));

            // These lines rotate the offset (dy, dx) by -cam_rotate. The polar angle is shifted,
            // and calc_height and calc_width become the magnitude times |cos| and |sin| of the new
            // angle; their signs are restored from cos and sin of guide_rad below.
            double guide_rad = Math.Atan2(dx, dy) - (double)cam_rotate * Math.PI / 18000.0;
            double calc_height = Math.Sqrt((Math.Pow(Math.Abs(dy),2.0) + Math.Pow(Math.Abs(dx),2.0)) / (1.0 + Math.Pow(Math.Tan(guide_rad),2.0)));
            double calc_width = Math.Sqrt(Math.Pow(Math.Abs(dy), 2.0) + Math.Pow(Math.Abs(dx), 2.0) - Math.Pow(Math.Abs(calc_height), 2.0));

            if(Math.Cos(guide_rad) < 0)
            {
                calc_height = -calc_height;
            }
            if(Math.Sin(guide_rad) < 0)
            {
                calc_width = -calc_width;
            }

            // Negating both offsets turns the point half a turn about the image center.
            if (img_flip)
            {
                calc_height = -calc_height;
                calc_width = -calc_width;
            }
            // Screen y grows downward, so the upward offset is subtracted.
            click_x_ptr = (int)(img_center_x + calc_height);
            click_y_ptr = (int)(img_center_y - calc_width);

		    return true;

	    }

        /// <summary>
        /// convert clicked xy values to pan tilt angle
        /// </summary>
        /// <returns></returns>
	    public bool ConvertPixelsToDeg(){
		    int err_x=0, err_y=0, err_sum=0, dist=0, dist_sum=0;
		    int newpan=0, newtilt=0, px=0, py=0, flag=0;
		    int guidx=0, guidy=0;
		    int x_range=0, y_range=0;
		    int x_min=0, x_max=0, y_min=0, y_max=0, x_min_new=0, y_min_new=0;

		    // Starting bounds for the best match: the squared image diagonal for pixel error and a
		    // full circle for pan distance.
		    err_sum = img_width * img_width + img_height * img_height;

		    dist_sum = RESOLUTION_PER_DEGREE*360;
		
		    // The window spans offsets of +-cam_zoom/2 from the camera axis in steps of
		    // cam_zoom/4. Zoom 6000 gives -3000..3000 in steps of 1500, a 5 by 5 grid.
		    x_range = cam_zoom/4;
		    y_range = cam_zoom/4;

		    x_min = -cam_zoom/2;
		    x_max = cam_zoom/2;
		    y_min = -cam_zoom/2;
		    y_max = cam_zoom/2;

		    int i = 0, j = 0;
		    // log2(36000)+1 truncates to 16 passes, each narrowing the window around the best
		    // offset and halving the step.
		    for(int loop=0; loop < (int)(Math.Log(RESOLUTION_PER_DEGREE*360.0,2) + 1); loop++){

			    // Steps never drop below 1 inside a pass, so the loops always advance.
			    if(x_range < 1){
				    x_range = 1;
			    }
			    if(y_range < 1){
				    y_range = 1;
			    }
			    for(j=x_min;j <= x_max;j += x_range){
				    for(i=y_min;i <= y_max; i += y_range){
					    double aa=0;
					    double bb=0;

					    // Pose and offsets are passed in degrees; the rotated direction comes back
					    // in degrees and is scaled to hundredths.
					    RotateHorizonAngleVerticalAngle(cam_pan/100.0,cam_tilt/100.0,ref aa,ref bb,j/100.0,i/100.0);

					    newpan=(int)(aa * 100.0);
                        newtilt = (int)(bb * 100.0);
					
					    // err_check skips trial directions too far from the axis to be on screen.
					    if(ConvertDegToPixels(newpan, newtilt, ref px, ref py, true)==false){
						    continue;
					    }
					
                        err_x = ((px - click_x) * (px - click_x));
                        err_y = ((py - click_y) * (py - click_y));

                        // Squared pixel distance to the click; dist is how far the trial pans from
                        // the current pose.
                        int err = (err_x + err_y);
                        dist = Math.Abs(newpan - cam_pan);

					    // Keeps the smaller error and, on equal error, the smaller pan change;
					    // once any trial is accepted, flag stays 1.
					    if(err_sum > err || (err_sum >= err && dist_sum > dist)){
						    err_sum=err;
						    dist_sum=dist;
						    guidx=newpan;
						    guidy=newtilt;
						    x_min_new=j;
						    y_min_new=i;
						    flag=1;
					    }
					    // An exact hit needing no pan change ends the search immediately, skipping
					    // the wrap and mirror steps below.
					    if(err == 0 && dist_sum == 0){
						    angle_pan = guidx;
						    angle_tilt = guidy;
						    return true;
					    }
				    }
			    }
			    // With no accepted trial, the same window is rescanned at half the step. Otherwise
			    // the window recenters on the best offset, with half-widths equal to the old step.
			    if(flag==0){
				    x_range /= 2;
				    y_range /= 2;
			    }
			    else{
				    x_min=x_min_new-x_range;
				    x_max=x_min_new+x_range;
				    y_min=y_min_new-y_range;
				    y_max=y_min_new+y_range;
				    x_range /= 2;
				    y_range /= 2;
			    }
			    // Once both steps reach 0, the window widens to +-10 around the best offset; the
			    // floor at the top of the loop makes the next pass scan it in steps of 1.
			    if(x_range==0 && y_range==0 && err_sum>0){
				    x_min=x_min_new - 10;
				    x_max=x_min_new + 10;
				    y_min=y_min_new - 10;
				    y_max=y_min_new + 10;
			    }
		    }
		    // Brings the pan into -18000..18000.
		    if(guidx>18000){
			    guidx-=36000;
		    }
		    else if(guidx< -18000){
			    guidx+=36000;
		    }

#region
		    // For tilt limits beyond +-10000, the same direction can also be reached by panning
		    // half a turn and tilting past the zenith. This block keeps whichever of the two pans
		    // lies closer to cam_pan. For example, 17000/8000 has the twin -1000/10000.
		    if(this.max_cam_tilt > TAN_VALUE_PRECISION || this.min_cam_tilt < -TAN_VALUE_PRECISION){
			    int tx1;
                if(guidx >= 0)
                {
                    tx1 = guidx - 18000;
                }
                else
                {
                    tx1 = guidx + 18000;
                }

			    int ty1;
                if(guidy >= 0)
                {
                    ty1 = 18000 - guidy;
                }
                else
                {
                    ty1 = -18000 - guidy;
                }

			    int pan1 = Cos10000(guidx);
			    int pan2 = Sin10000(guidx);
			    int cam_pan1 = Cos10000(cam_pan);
			    int cam_pan2 = Sin10000(cam_pan);
			    int pan1_1 = Cos10000(tx1);
			    int pan2_1 = Sin10000(tx1);
			    // Squared chord between pan unit vectors scaled by 10000; a larger value means
			    // farther from cam_pan. When both are equal, the tilt closer to cam_tilt decides.
			    int length1 = Math.Abs((pan1-cam_pan1))*Math.Abs((pan1-cam_pan1)) + Math.Abs((pan2-cam_pan2))*Math.Abs((pan2-cam_pan2));
			    int length2 = Math.Abs((pan1_1-cam_pan1))*Math.Abs((pan1_1-cam_pan1)) + Math.Abs((pan2_1-cam_pan2))*Math.Abs((pan2_1-cam_pan2));
			
			    if(length2 < length1){
				    guidx = tx1;
				    guidy = ty1;
			    }
			    else if(length2 == length1){
				    if(Math.Abs(ty1-cam_tilt) < Math.Abs(guidy-cam_tilt)){
					    guidx = tx1;
					    guidy = ty1;
				    }
			    }
		    }
            #endregion
		    // Always returns true; if no trial was ever accepted, the stored angle derives from
		    // the initial 0/0.
		    angle_pan = guidx;
		    angle_tilt = guidy;
		
		    return true;
	    }

        /// <summary>
        /// Turns the camera direction by v_angle about its horizontal axis and then by h_angle
        /// about its vertical axis, all in degrees, and returns the result as pan/tilt.
        /// sampleVector and depVectorY are perpendicular unit vectors in one vertical plane, so
        /// both cross products are unit axes. The second axis is built from the unrotated
        /// direction, so h_angle turns about an axis fixed to the camera rather than to the tilted
        /// sample. Always returns true.
        /// </summary>
        private bool RotateHorizonAngleVerticalAngle(double cam_pan, double cam_tilt, ref double sample_pan_ptr, ref double sample_tilt_ptr, double h_angle, double v_angle)
        {
            XYZData sampleVector = PanTiltToXYZ(cam_pan, cam_tilt);
            XYZData depVectorY = PanTiltToXYZ(cam_pan, cam_tilt + 90);
            XYZData rotatedSampleVector = new XYZData();
            rotatedSampleVector.X = sampleVector.X;
            rotatedSampleVector.Y = sampleVector.Y;
            rotatedSampleVector.Z = sampleVector.Z;
    	
	        //X rotation
            XYZData pole = CrossProduct(sampleVector, depVectorY);
            rotatedSampleVector = QuaternionRotation(rotatedSampleVector, pole, v_angle);
    		
	        //Y rotation
            pole = CrossProduct(sampleVector, pole);
            rotatedSampleVector = QuaternionRotation(rotatedSampleVector, pole, h_angle);

            PanTiltData tmpSamplePanTilt = XYZToPanTilt(rotatedSampleVector.X, rotatedSampleVector.Y, rotatedSampleVector.Z);
        	
            sample_pan_ptr = tmpSamplePanTilt.Pan;
            sample_tilt_ptr = tmpSamplePanTilt.Tilt;

            return true;
        }
    	
        /// <summary>
        /// Right-handed cross product; perpendicular unit inputs give a unit result.
        /// </summary>
        private XYZData CrossProduct(XYZData vector1, XYZData vector2)
        {
            XYZData outVector = new XYZData();

            outVector.X = vector1.Y * vector2.Z - vector1.Z * vector2.Y;
            outVector.Y = vector1.Z * vector2.X - vector1.X * vector2.Z;
            outVector.Z = vector1.X * vector2.Y - vector1.Y * vector2.X;

            return outVector;
        }

        /// <summary>
        /// Rotates xyz by THETA degrees about pole as conj(q)*v*q, with q = (cos THETA/2, pole*sin
        /// THETA/2). This order turns the opposite way from the q*v*conj(q) convention. pole must
        /// have unit length, or the result is scaled.
        /// </summary>
        private XYZData QuaternionRotation(XYZData xyz, XYZData pole, double THETA) 
        {
            XYZData outVector = new XYZData();

            QuaternionData quaPole = new QuaternionData();
            QuaternionData quaPole_r=new QuaternionData();

            THETA = THETA * Math.PI / 180.0;

            quaPole.Scalar = Math.Cos(THETA / 2.0);
            quaPole.Vector1 = pole.X * Math.Sin(THETA / 2.0);
            quaPole.Vector2 = pole.Y * Math.Sin(THETA / 2.0);
            quaPole.Vector3 = pole.Z * Math.Sin(THETA / 2.0);

            quaPole_r.Scalar = Math.Cos(THETA / 2.0);
            quaPole_r.Vector1 = -pole.X * Math.Sin(THETA / 2.0);
            quaPole_r.Vector2 = -pole.Y * Math.Sin(THETA / 2.0);
            quaPole_r.Vector3 = -pole.Z * Math.Sin(THETA / 2.0);

            QuaternionData quaXyz = new QuaternionData();
            quaXyz.Scalar = 0.0;
            quaXyz.Vector1 = xyz.X;
            quaXyz.Vector2 = xyz.Y;
            quaXyz.Vector3 = xyz.Z;

            QuaternionData quaResult = QuaternionCross(quaPole_r, quaXyz);

            quaResult = QuaternionCross(quaResult, quaPole);

            outVector.X = quaResult.Vector1;
            outVector.Y = quaResult.Vector2;
            outVector.Z = quaResult.Vector3;

            return outVector;
        }

        /// <summary>
        /// Hamilton product R*P; swapping the operands changes the result.
        /// </summary>
        private QuaternionData QuaternionCross(QuaternionData R, QuaternionData P)
        {
            QuaternionData outQ = new QuaternionData();

            outQ.Scalar = R.Scalar * P.Scalar - (R.Vector1 * P.Vector1 + R.Vector2 * P.Vector2 + R.Vector3 * P.Vector3);
            outQ.Vector1 = R.Scalar * P.Vector1 + P.Scalar * R.Vector1 + (R.Vector2 * P.Vector3 - R.Vector3 * P.Vector2);
            outQ.Vector2 = R.Scalar * P.Vector2 + P.Scalar * R.Vector2 + (R.Vector3 * P.Vector1 - R.Vector1 * P.Vector3);
            outQ.Vector3 = R.Scalar * P.Vector3 + P.Scalar * R.Vector3 + (R.Vector1 * P.Vector2 - R.Vector2 * P.Vector1);
            return outQ;
        }

        /// <summary>
        /// Unit vector from degrees: pan is the azimuth from +X toward +Y and tilt is the
        /// elevation, so pan 0/tilt 0 gives +X and tilt 90 gives +Z.
        /// </summary>
        private XYZData PanTiltToXYZ(double pan, double tilt)  
        {
            double pi = Math.PI;
        
	        double p = (pan / 180.0) * pi; 
            double t = (pi/2) - (tilt / 180.0) * pi;

            XYZData xyzData = new XYZData();

            xyzData.X = Math.Sin(t) * Math.Cos(p); 
	        xyzData.Y = Math.Sin(t) * Math.Sin(p); 
	        xyzData.Z = Math.Cos(t);

            return xyzData;
        }

        /// <summary>
        /// Inverse of PanTiltToXYZ in degrees. Pan from Atan2 lies in -180..180, and tilt is 90
        /// minus the polar angle, whose vector is normalized first.
        /// </summary>
        private PanTiltData XYZToPanTilt(double x, double y, double z) 
        {
            double pi = Math.PI;
	        double p=0;
	        double t=0;
	        double pan=0;
	        double tilt=0;
	
            PanTiltData panTiltData = new PanTiltData();

	        p = Math.Atan2(y, x);

	        t = Math.Acos(z / Math.Sqrt(x*x + y*y + z*z));

            // Within about 1e-7 of a pole the azimuth is undefined, so pan becomes 0.
            if (Math.Abs(z) < 0.9999999){
		        pan = (p / pi) * 180.0; 
		        tilt = ((pi/2) - t) / pi * 180.0;
            }
            else{
                pan = 0;
                tilt = ((pi/2) - t) / pi * 180.0;
            }

            if(pan > 180.0){
		        pan = 360.0 - pan;
	        }

            panTiltData.Pan = pan;
            panTiltData.Tilt = tilt;

            return panTiltData;
        }

        /// <summary>
        /// Plain mutable holders for degrees, vectors and quaternions, used only inside this class.
        /// </summary>
        private class PanTiltData
        {
            public double Pan { get; set; }

            public double Tilt { get; set; }
        }

        private class XYZData
        {
            public double X { get; set; }

            public double Y { get; set; }

            public double Z { get; set; }
        }

        private class QuaternionData
        {
            public double Scalar { get; set; }

            public double Vector1 { get; set; }

            public double Vector2 { get; set; }

            public double Vector3 { get; set; }
        }
    }
}
