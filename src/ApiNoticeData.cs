/*
 * Holds one notice record; show_type and category_id are read from JSON numbers into the enums
 * below, and the three dates are parsed to DateTime.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;

[System.Serializable]
public class ApiNoticeData
{
	//공지타입 - 없으면 3 1=텍스트, 2=이미지, 3=이미지+텍스트
	public enum NoticeType {
		Text=1,
		Image=2,
		ImageText=3,
	}
	
	//공지 카테고리 ID 없음 (1=긴급, 2=공지, 3=이벤트, 4=프로모션)
	public enum NoticeCategory {
		Urgency=1,
		Importance=2,
		Event=3,
		Campaign=4,
		/// <summary>
		/// Etc has the value 5, one past the four categories named in the comment above.
		/// </summary>
		Etc=5,
	}
	
	
	[JsonProperty("no")]
	public int no;
		
	[JsonProperty("show_type")]
	public NoticeType show_type;
	
	[JsonProperty("category_id")]
	public NoticeCategory category_id;
	
	[JsonProperty("resource_url")]
	public string resource_url;
	
	[JsonProperty("subject")]
	public string subject;
	
	[JsonProperty("contents")]
	public string contents;

	[JsonProperty("startdate")]
	public DateTime startdate;
	
	[JsonProperty("enddate")]
	public DateTime enddate;

	[JsonProperty("regdate")]
	public DateTime regdate;
}
