using UnityEngine;

public class StageMarger : MonoBehaviour {

	public void MargeStage(){
		GameDataMan storageMan = Singleton<GameDataMan>.I;
		StageMaster marger = new StageMaster();
		int count = 1;
		// Reads slots 0 to 98 and renumbers every stage from 1 in the order read, so IDs come out
		// unique and consecutive.
		for(int i=0; i<99; i++){
			StageMaster master = storageMan.LoadData<StageMaster>(GameDataMan.DATA_TAG.STAGE_MASTER,false,""+i);
			if(master!=null){
				foreach(StageMaster.StageData stage in master.stageData){
					stage.stageID = count;
					marger.stageData.Add(stage);
					count ++;
				}
			}
		}	
		// The merged result goes to slot 99, which is not read above, so a rerun gives the same result.
		storageMan.SaveData<StageMaster>(marger ,GameDataMan.DATA_TAG.STAGE_MASTER , false, ""+99);
	}

	public void NumberSort(){
		GameDataMan storageMan = Singleton<GameDataMan>.I;
		StageMaster master = storageMan.LoadData<StageMaster>(GameDataMan.DATA_TAG.STAGE_MASTER,false,""+0);
		if(master!=null){
			for(int i=0; i<master.stageData.Count; i++){
				// Bubble sort by stageID; equal IDs keep their order. Slot 0 is read and the
				// result written to slot 99.
				for(int j=0; j<master.stageData.Count-1; j++){
					if(master.stageData[j].stageID > master.stageData[j+1].stageID){
						StageMaster.StageData tmp = master.stageData[j];
						master.stageData[j] = master.stageData[j+1];
						master.stageData[j+1] = tmp;
						}
				}
			}
		}	
		storageMan.SaveData<StageMaster>(master ,GameDataMan.DATA_TAG.STAGE_MASTER , false, ""+99);
	}
}
