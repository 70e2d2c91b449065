namespace WelneTro.UiMessageWorkStationStruct { }
