using UnityEngine;

/// <summary>
/// 框架工具类.
/// </summary>
public class FGUtil {
	/// <summary>
	/// 计算在有限数组[0, maxCount)里结果索引.
	/// </summary>
	/// <returns>数组索引</returns>
	/// <param name="index">Index.</param>
	/// <param name="maxCount">Max count.</param>
	public static int GetLoopIndex(int index, int maxCount)
	{
		// The % operator keeps the sign of index, so a negative remainder is shifted up. With
		// maxCount 5, -1 gives 4 and 7 gives 2. A maxCount of 0 throws DivideByZeroException.
		index %= maxCount;
		if (index < 0)
		{
			index += maxCount;	
		}
		return index;
	}

	/// <summary>
	/// 清除子对象.
	/// </summary>
	/// <param name="trans">Trans.</param>
	public static void DestroyChild(Transform trans)
	{
		// Goes from the last child down, so the remaining indices stay valid if a child is
		// detached while looping.
		for(int i = trans.childCount - 1; i >= 0; --i)
		{
			NGUITools.Destroy(trans.GetChild(i).gameObject);
		}
	}
	
	/// <summary>
	/// 取得layer层上的widget控件.
	/// </summary>
	/// <returns>The layer widget.</returns>
	/// <param name="layer">Layer.</param>
	public static UIRect GetLayerWidget(GameObject layer)
	{
		UIRect widget = layer.GetComponent<UIRect>();
		if (widget == null) 
		{
			widget = layer.AddComponent<UIWidget>();
			// Tells NGUI children that their parent now has a rect.
			NGUITools.MarkParentAsChanged(layer);
		}

		return widget;
	}

	/// <summary>
	/// 让目标物体target居中显示在UIScrollView窗口中
	/// </summary>
	public static void ScrollOnCenter(UIScrollView scrollView, Transform target) 
	{
		Transform window = scrollView.transform;
		Vector3[] pcorners = scrollView.panel.worldCorners;
		// Corners 0 and 2 are opposite, so their midpoint is the panel's center.
		Vector3 pcenter = (pcorners[2] + pcorners[0]) * 0.5f;

		// Both points are taken into the scroll view's local space, so the displacement is in the
		// same units that MoveRelative uses.
		Vector3 targetPos	= window.InverseTransformPoint(target.position);
		Vector3 backPos		= window.InverseTransformPoint(pcenter);
		Vector3 displace = targetPos - backPos;
				
		// Axes the view cannot scroll are zeroed, so only the allowed axis moves.
		if (!scrollView.canMoveHorizontally)
			displace.x = 0f;
		if (!scrollView.canMoveVertically)
			displace.y = 0f;

		scrollView.MoveRelative(-displace);
	}
	
	/// <summary>
	/// 让目标物体target弹跳居中显示在UIScrollView窗口中
	/// </summary>
	public static void ScrollOnCenterSpring(UIScrollView scrollView, Transform target, float strength = 8f ) 
	{
		Transform window = scrollView.transform;
		Vector3[] pcorners = scrollView.panel.worldCorners;
		Vector3 pcenter = (pcorners[2] + pcorners[0]) * 0.5f;
		
		Vector3 targetPos	= window.InverseTransformPoint(target.position);
		Vector3 backPos		= window.InverseTransformPoint(pcenter);
		Vector3 displace = targetPos - backPos;
		
		if(!scrollView.canMoveHorizontally){
			displace.x	= 0f;
		}
		if(!scrollView.canMoveVertically){
			displace.y	= 0f;
		}
		
		// Springs to the current local position minus the displacement instead of jumping there.
		SpringPanel.Begin(scrollView.gameObject, window.localPosition - displace, strength);
	}

	//----------------------------------
	//贝塞尔函数计算
	//----------------------------------
	/// <summary>
	/// 计算指定时间二阶曲线的坐标
	/// </summary>
	/// <param name="t">时间0..1</param>
	/// <param name="p1">起点</param>
	/// <param name="p2">控制点</param>
	/// <param name="p3">终点</param>
	public static Vector3 SplineBezier3(float t, Vector3 p1, Vector3 p2, Vector3 p3)
	{
		float temp, temp2;
		float tPow2 = t*t;
		temp = 1.0f - t;
		temp2 = temp*temp;
		
		Vector3 obj;
		// Quadratic weights (1-t)², 2t(1-t) and t². At t = 0.5 they are 0.25, 0.5 and 0.25.
		obj.x = p1.x * temp2 + 2.0f * p2.x * temp * t + p3.x * tPow2;
		obj.y = p1.y * temp2 + 2.0f * p2.y * temp * t + p3.y * tPow2;
		obj.z = p1.z * temp2 + 2.0f * p2.z * temp * t + p3.z * tPow2;
		return obj;
	}
	
	/// <summary>
	/// 计算指定时间三阶曲线的坐标
	/// </summary>
	/// <param name="t">时间0..1</param>
	/// <param name="p1">起点</param>
	/// <param name="p2">控制点</param>
	/// <param name="p3">控制点</param>
	/// <param name="p4">终点</param>
	public static Vector3 SplineBezier4(float t, Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p4)
	{
		float temp, temp2;
		float tPow = t*t;
		float tPow3 = tPow*t;

		temp = 1.0f - t;
		temp2 = temp*temp*temp;
		Vector3 obj;
		// Cubic weights (1-t)³, 3t(1-t)², 3t²(1-t) and t³. At t = 0.5 they are 0.125, 0.375, 0.375
		// and 0.125.
		obj.x = temp2 * p1.x + 3.0f * t * temp* temp* p2.x + 3.0f * t * t * temp * p3.x + tPow3 * p4.x;
		obj.y = temp2 * p1.y + 3.0f * t * temp* temp* p2.y + 3.0f * t * t * temp * p3.y + tPow3 * p4.y;
		obj.z = temp2 * p1.z + 3.0f * t * temp* temp* p2.z + 3.0f * t * t * temp * p3.z + tPow3 * p4.z;
		return obj;
	}
	
	/// <summary>
	/// 计算任意阶曲线曲线的坐标
	/// </summary>
	/// <param name="t">时间0..1</param>
	/// <param name="arrPoint">给定的曲线点</param>
	public static Vector3 SplineBezier(float t, Vector3[] arrPoint)
	{
		Vector3 obj = Vector3.zero;
		
		int degree = arrPoint.Length - 1;
		
		int n,l,k;
		float temp, temp2, tPowK;
		tPowK = 1.0f;
		// At t = 1, temp2 starts at 0 and is later divided by 1 - t, which would give NaN. The
		// last point is returned directly instead.
		if(t == 1)
		{
			return arrPoint[degree];
		}
		temp2 = Mathf.Pow(1.0f-t, degree);
		for(k=0; k<=degree; k++)
		{
			n = degree;
			l = k;
			int m = degree - k;
			// The weight uses t^k and (1-t)^(degree-k) before both are stepped for the next k.
			temp = tPowK * temp2;
			tPowK *= t;
			temp2 /= (1.0f - t);
			
			// Builds the binomial coefficient degree!/(k!(degree-k)!), dividing as it multiplies so
			// the values stay small. For 3 points and k = 1 it gives 2.
			while(n>=1)
			{
				temp *= n;
				n--;
				if(l>1)
				{
					temp /= l;
					l--;
				}
				if(m>1)
				{
					temp /= m;
					m--;
				}
			}
			
			obj += arrPoint[k] * temp;
		}
		return obj;
	}
}
